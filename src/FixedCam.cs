using System.Collections;
using UnityEngine;
using Zenject;

/// <summary>
/// Keeps the camera above the maze's centre, high enough to show all of it, and shakes it briefly
/// on request, returning it there.
/// </summary>
public class FixedCam : MonoBehaviour
{
    [Inject]
    private Settings _settings;

    private Vector3 _origin;
    private Coroutine _shakeCoroutine;
    private System.Random _random = new System.Random();

    /// <summary>
    /// Cell (x, y) sits at world (x, 0, y) and the maze spans -1 .. size*2-1 on both axes.
    /// </summary>
    public void SetCameraPosition(Maze maze)
    {
        float center = maze.size - 1f;
        _origin = new Vector3(center, (maze.size * 2 + 1) * _settings.heightPerCell, center);
        transform.position = _origin;
    }

    public void ShakeCamera()
    {
        if (_shakeCoroutine != null)
            StopCoroutine(_shakeCoroutine);
        _shakeCoroutine = StartCoroutine(_ShakeCoroutine());
    }

    private IEnumerator _ShakeCoroutine()
    {
        for (float elapsed = 0f; elapsed < _settings.shakeDuration; elapsed += Time.deltaTime)
        {
            float x = (float)(_random.NextDouble() * 2 - 1) * _settings.shakeStrength;
            float z = (float)(_random.NextDouble() * 2 - 1) * _settings.shakeStrength;
            transform.position = _origin + new Vector3(x, 0f, z);
            yield return null;
        }
        transform.position = _origin;
    }

    [System.Serializable]
    public class Settings
    {
        public float heightPerCell;
        public float shakeDuration;
        public float shakeStrength;
    }
}
