/*
 * Pooled grid cell of a maze path that records its neighbours and switches between an active and
 * an inactive mesh. Spawning and despawning clear the neighbour list and hide the renderer, so a
 * reused cell stays blank until DrawPath.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class PathSelectable : MonoBehaviour, IPoolable<IMemoryPool>
{
    /// <summary>
    /// A cell with three or more neighbours counts as a vertex.
    /// </summary>
    public bool IsVertex => adjustPath.Count > 2;
    [HideInInspector]
    public int x;
    [HideInInspector]
    public int y;
    [HideInInspector]
    public List<PathSelectable> adjustPath = new List<PathSelectable>();

    private IMemoryPool _pool;
    [SerializeField]
    private MeshRenderer _meshRenderer;
    [SerializeField]
    private MeshFilter _meshFilter;
    [SerializeField]
    private Mesh _activeMesh;
    [SerializeField]
    private Mesh _inActiveMesh;

    public void Dispose()
    {
        _pool.Despawn(this);
    }

    /// <summary>
    /// Takes the row first: grid x maps to world X and grid y to world Z, so SetPosition(2, 3) puts
    /// the cell at (3, 0, 2).
    /// </summary>
    public void SetPosition(int y, int x)
    {
        this.x = x;
        this.y = y;
        transform.position = new Vector3(x, 0f, y);
    }

    public void DrawPath()
    {
        _meshFilter.mesh = _activeMesh;
        _meshRenderer.enabled = true;
    }

    public void RemovePath()
    {
        _meshFilter.mesh = _inActiveMesh;
    }

    /// <summary>
    /// Unlinks this cell from each neighbour's list and deactivates it, but does not return it to
    /// the pool; Dispose does that.
    /// </summary>
    public void DestroyPath()
    {
        adjustPath.ForEach((PathSelectable p) =>
        {
            p.adjustPath.Remove(this);
        });

        gameObject.SetActive(false);
    }

    public void OnDespawned()
    {
        adjustPath.Clear();
        _meshRenderer.enabled = false;
    }

    public void OnSpawned(IMemoryPool pool)
    {
        _pool = pool;
        adjustPath.Clear();
        _meshRenderer.enabled = false;
    }

    public class Factory : PlaceholderFactory<PathSelectable>
    {

    }
}
