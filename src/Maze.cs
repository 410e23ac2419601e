/*
 * Turns a square grid of 0 (wall) and non-zero (path) values into scene objects, links each path
 * cell to its four grid neighbors, and merges all wall meshes into one mesh on this object. In
 * boss mode, a coroutine calls GameManager at a fixed interval to turn path cells back into walls
 * until the round stops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class Maze : MonoBehaviour
{
	#region Inject
	[Inject]
	private PlayerSettings _playerSettings;
	[Inject]
	private ResourceManager _resourceManager;
	[Inject]
	private GameManager _gameManager;
	[Inject]
	private DataManager _dataManager;
	#endregion Inject

	#region Variables
	public MazeMode mode;
	public int size;
	/// <summary>
	/// Indexed [y, x], with both sides equal to size * 2; a value of 0 is a wall.
	/// </summary>
	public int[,] map;
	[HideInInspector]
	public List<PathSelectable> path = new List<PathSelectable>();
	private List<MeshFilter> _meshFilters = new List<MeshFilter>();

	public PathSelectable startPath;
	public PathSelectable endPath;

	private Coroutine _destroyPathCoroutine;
	#endregion Variables

	#region Methods
	#region Public
	public void BuildMaze()
	{
		transform.position = Vector3.zero;

		// Cells are placed at (x, 0, y), so map rows run along the world z axis.
		for (int y = 0; y < size * 2; y++)
		{
			for (int x = 0; x < size * 2; x++)
			{
				GameObject temp;
				if (map[y, x] == 0)
				{
					temp = _resourceManager.Wall.gameObject;
					temp.transform.position = new Vector3(x, 0, y);
					_meshFilters.Add(temp.GetComponent<MeshFilter>());
				}
				else
				{
					var route = _resourceManager.Path;
					path.Add(route);
					route.SetPosition(y, x);
					temp = route.gameObject;
				}
				temp.transform.SetParent(transform);
			}
		}

		int[,] directions = new int[,] { { 1, 0 }, { 0, 1 }, { -1, 0 }, { 0, -1 } };

		path.ForEach(p => {
			for (int i = 0; i < 4; i++)
			{
				// Uses a linear search for each direction, so linking takes time quadratic in the
				// number of path cells.
				int next = path.FindIndex(_p => _p.x == p.x + directions[i, 0] && _p.y == p.y + directions[i, 1]);
				if (next != -1)
					p.adjustPath.Add(path[next]);
			}
		});

		// Border walls along x = -1, starting at y = -1 to cover the corner, and along z = -1
		// close the two low sides of the grid.
		for (int y = -1; y < size * 2; y++)
		{
			var temp = _resourceManager.Wall.gameObject;
			temp.transform.position = new Vector3(-1, 0, y);
			temp.transform.SetParent(transform);
			_meshFilters.Add(temp.GetComponent<MeshFilter>());
		}

		for (int x = 0; x < size * 2; x++)
		{
			var temp = _resourceManager.Wall.gameObject;
			temp.transform.position = new Vector3(x, 0, -1);
			temp.transform.SetParent(transform);
			_meshFilters.Add(temp.GetComponent<MeshFilter>());
		}

		// Row-major scan order makes the start the first path cell of the lowest row and the end
		// the last path cell of the highest row.
		startPath = path[0];
		endPath = path[path.Count - 1];

		startPath.DrawPath();
		endPath.DrawPath();
		// _meshFilters holds only walls; each one is drawn once by the combined mesh, and its own
		// object is deactivated.
		CombineInstance[] combine = new CombineInstance[_meshFilters.Count];

		for (int i = 0; i < _meshFilters.Count; i++)
		{
			combine[i].mesh = _meshFilters[i].sharedMesh;
			combine[i].transform = _meshFilters[i].transform.localToWorldMatrix;
			_meshFilters[i].gameObject.SetActive(false);
		}

		transform.GetComponent<MeshFilter>().mesh = new Mesh();
		transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combine);
		transform.gameObject.SetActive(true);
	}

    public void AddPath(PathSelectable route)
    {
		path.Add(route);
	}

	public void DestroyMaze() => Destroy(gameObject);

	#region BlockCrush
	public void StartDestroyPath()
    {
		// Stopping any earlier run keeps a single destruction coroutine per maze.
		if (_destroyPathCoroutine != null)
			StopCoroutine(_destroyPathCoroutine);
		_destroyPathCoroutine = StartCoroutine(_DestroyPathCoroutine());
    }

	public void DestroyPath(PathSelectable pathSelectable)
    {
		int x = pathSelectable.x;
		int y = pathSelectable.y;
		map[y, x] = 0;
		path.Remove(pathSelectable);
		pathSelectable.DestroyPath();

		// This wall is placed after the mesh was combined, so it stays active as an object of its
		// own.
		var temp = _resourceManager.Wall.gameObject;
		temp.transform.position = new Vector3(x, 0, y);
		temp.transform.SetParent(transform);
	}

	private IEnumerator _DestroyPathCoroutine()
    {
		// The interval is read once per run, so a remote change to DestroyInterval takes effect
		// only from the next run.
		var wait = new WaitForSeconds(_dataManager.DestroyInterval);
		yield return new WaitForSeconds(_playerSettings.DestroyStartTime);

		while (true)
		{
			if (_gameManager.GameState != GameStates.Playing ||
				!_gameManager.TryDestroyFirstBlock())
				break;
			yield return wait;
		}
    }
	#endregion BlockCrush
	#endregion Public
	#endregion Methods
}
