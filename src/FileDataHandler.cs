using System.IO;
using UnityEngine;

/// <summary>
/// Reads the maze files that DataManager.SaveMazeDataToFile writes under Application.dataPath.
/// </summary>
public class FileDataHandler
{
    public string GetMapFile(int size, int idx)
    {
        return File.ReadAllText($"{Application.dataPath}/MazeData/{size}_{idx}.json");
    }

    public string GetChellengeData(int idx)
    {
        return File.ReadAllText($"{Application.dataPath}/MazeData/Challenge/{idx}.json");
    }
}
