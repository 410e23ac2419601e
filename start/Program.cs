// The start: runs the scene in real time at 60 frames a second, reading one command a line from
// standard input on the side; after each command it prints the maze and the status line.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

public static class Program
{
    public static void Main(string[] args)
    {
        int option = Array.IndexOf(args, "--remote-settings");
        var host = new GameHost("Assets", null, option >= 0 ? args[option + 1] : null);

        var clock = Stopwatch.StartNew();
        long frames = 0;
        host.AfterFrame = () =>
        {
            long ahead = (long)(++frames * GameHost.FrameTime * 1000) - clock.ElapsedMilliseconds;
            if (ahead > 0)
                Thread.Sleep((int)ahead);
        };

        var commands = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                commands.Add(line);
            commands.CompleteAdding();
        }) { IsBackground = true }.Start();

        while (!commands.IsCompleted)
        {
            if (!commands.TryTake(out var command))
            {
                host.Frame();
                continue;
            }
            if (!host.Execute(command))
                break;
            Console.WriteLine(host.Describe());
        }
    }
}
