/*
 * Runs the game in a fresh temp folder used as persistentDataPath, with the console redirected
 * into Output. The constructor seeds prefs, Start builds a GameHost and can be called again to
 * restart over the same folder, and Do feeds it commands. Tests must not run in parallel because
 * the console and the data path are process-wide. Dispose restores the console and deletes the
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One run of the scene as the start builds it, with its own prefs folder and console.</summary>
public sealed class Session : IDisposable
{
    public static readonly string Assets = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../Assets"));
    public readonly string Folder = Directory.CreateTempSubdirectory().FullName;
    public readonly StringWriter Output = new StringWriter();
    public string DataPath = Assets;
    public string RemoteSettingsFile;
    public GameHost Host;
    /// <summary>
    /// Field initializers run before the constructor body, so this holds the console from before
    /// SetOut.
    /// </summary>
    private readonly TextWriter _console = Console.Out;

    public Session(params (string key, object value)[] prefs)
    {
        Console.SetOut(Output);
        Application.persistentDataPath = Folder;
        foreach (var (key, value) in prefs)
        {
            // Any value that is not a bool must be a boxed int, because unboxing anything else
            // throws.
            if (value is bool flag)
                ObscuredPrefs.SetBool(key, flag);
            else
                ObscuredPrefs.SetInt(key, (int)value);
        }
    }

    public GameManager Game => Host.GameManager;
    public DataManager Data => Host.Container.Resolve<DataManager>();
    public string Status => Host.Describe();

    /// <summary>Starts (or restarts) the game and waits for the Lobby.</summary>
    public Session Start(bool toLobby = true)
    {
        Host = new GameHost(DataPath, Folder, RemoteSettingsFile);
        if (toLobby)
            Host.Run(4.05f);
        return this;
    }

    public void Do(params string[] commands) => commands.ToList().ForEach(c => Host.Execute(c));

    public string Cells(Func<PathSelectable, bool> which) =>
        string.Join(" ", Game.ActiveMaze.path.Where(which).Select(p => $"{p.x},{p.y}"));

    public bool Drawn(PathSelectable p) => p.GetComponent<MeshFilter>().mesh == Host.ActiveMesh;

    /// <summary>Swipes along the shortest route to the end cell while the round is played.</summary>
    public void Solve()
    {
        for (int i = 0; i < 100 && Game.GameState == GameStates.Playing; i++)
        {
            // Distances from the end cell come from a breadth-first search, redone on each step
            // because the head moves.
            var distance = new Dictionary<PathSelectable, int> { [Game.ActiveMaze.endPath] = 0 };
            var queue = new Queue<PathSelectable>(distance.Keys);
            while (queue.Count > 0)
            {
                var cell = queue.Dequeue();
                foreach (var next in cell.adjustPath.Where(n => !distance.ContainsKey(n)))
                {
                    distance[next] = distance[cell] + 1;
                    queue.Enqueue(next);
                }
            }
            var head = Game.LastSelectedPath;
            // Takes a neighbour one step closer to the end, and a larger y counts as up.
            var step = head.adjustPath.First(n => distance[n] == distance[head] - 1);
            Do("swipe " + (step.x > head.x ? "right" : step.x < head.x ? "left" : step.y > head.y ? "up" : "down"));
        }
    }

    public void Dispose()
    {
        Console.SetOut(_console);
        // Deletes everything the game saved during the session.
        Directory.Delete(Folder, true);
    }
}
