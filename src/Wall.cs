/*
 * Pooled maze wall: OnSpawned stores the owning pool and Dispose hands the wall back to it, so
 * Dispose works only after a spawn.
 */
using UnityEngine;
using Zenject;

public class Wall : MonoBehaviour, IPoolable<IMemoryPool>
{
	private IMemoryPool _pool;

	public void Dispose()
	{
		_pool.Despawn(this);
	}

	public void OnDespawned()
	{
	}

	public void OnSpawned(IMemoryPool pool)
	{
		_pool = pool;
	}

	public class Factory : PlaceholderFactory<Wall>
	{

	}
}
