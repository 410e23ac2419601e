/*
 * Checks start-up: the 4 s loading screen, which MazeData file a stage or challenge loads, the
 * stage-6 tooltip, and the generator's mazes. Expected maps come from the json files under Assets.
 * They are compared with the live two-dimensional map flattened row by row.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class StartTests
{
    private static List<int> _FileMap(string name) =>
        JsonConvert.DeserializeObject<MazeSerialize>(File.ReadAllText(Path.Combine(Session.Assets, "MazeData", name))).map;

    private static List<int> _Map(Maze maze) => maze.map.Cast<int>().ToList();

    [Fact]
    public void LoadingShowsFor4Seconds_ThenLobbyBuildsStageMazeUnderTheCamera()
    {
        using var s = new Session().Start(toLobby: false);
        // At 3.95 s it is still loading, and the next 0.1 s crosses 4 s so the lobby appears.
        s.Host.Run(3.95f);
        Assert.Equal(GameStates.GameLoading, s.Game.GameState);
        Assert.Contains("shown: Loading", s.Status);
        s.Host.Run(0.1f);
        Assert.Equal(GameStates.Lobby, s.Game.GameState);
        Assert.Equal(_FileMap("3_0.json"), _Map(s.Game.ActiveMaze));
        Assert.Equal(MazeMode.FollowEnemy, s.Game.ActiveMaze.mode);
        Assert.EndsWith("[Lobby] STAGE  0 | head (0,0) | shown: Lobby Common NoAdsButton", s.Status);
        var camera = ((FixedCam)s.Host.Container.Resolve(typeof(FixedCam), "Main")).transform.position;
        Assert.Equal((2f, 2f), (camera.x, camera.z));
        Assert.True(camera.y > 6f);
    }

    [Theory]
    [InlineData(3, "3_2.json", MazeMode.Normal)]
    [InlineData(5, "4_2.json", MazeMode.FollowEnemy)]
    public void StageLoadsFileByRunningIndexAmongItsSize_AndEveryFifthIsBoss(int stage, string file, MazeMode mode)
    {
        // Stage 3 loads 3_2 and stage 5 loads 4_2. Together with stage 0 loading 3_0 in the lobby
        // test, stages 0 and 5 are FollowEnemy and stage 3 is Normal.
        using var s = new Session(("currentStage", stage)).Start();
        Assert.Equal(_FileMap(file), _Map(s.Game.ActiveMaze));
        Assert.Equal(mode, s.Game.ActiveMaze.mode);
    }

    [Fact]
    public void ChallengeModeLoadsTheChallengeMapAndShowsTheCount()
    {
        // The prefs key keeps the chellengeCount spelling, and with stage 5 set, challenge mode
        // still loads a Normal map.
        using var s = new Session(("isChallenging", true), ("chellengeCount", 2), ("currentStage", 5)).Start();
        Assert.Equal(_FileMap("Challenge/49.json"), _Map(s.Game.ActiveMaze));
        Assert.Equal(MazeMode.Normal, s.Game.ActiveMaze.mode);
        Assert.Contains("[Lobby] CHELLENGE 2", s.Status);
    }

    [Fact]
    public void TooltipOpensAtStage6_AndClosesOnClick()
    {
        using var s = new Session(("currentStage", 6)).Start();
        // 0.6 s is enough time for the tooltip to open.
        s.Host.Run(0.6f);
        Assert.Contains("Tooltip", s.Status);
        s.Do("tooltip");
        Assert.DoesNotContain("Tooltip", s.Status);

        s.Start();
        // After a restart, clicking before the delay passes leaves the tooltip closed.
        s.Do("tooltip");
        s.Host.Run(0.6f);
        Assert.DoesNotContain("Tooltip", s.Status);
    }

    [Fact]
    public void GeneratedMazesAreWalledOnTheFarSidesAndReachTheEndFromTheStart()
    {
        var generator = new MazeGenerator();
        foreach (int size in new[] { 2, 3, 6, 9 })
        {
            // Maps are size*2 square and indexed [y, x], with nonzero entries open, and the search
            // floods open cells from (0,0).
            var map = generator.GenerateMaze(size);
            var reached = new HashSet<(int x, int y)> { (0, 0) };
            var queue = new Queue<(int x, int y)>(reached);
            while (queue.Count > 0)
            {
                var (x, y) = queue.Dequeue();
                foreach (var (nx, ny) in new[] { (x + 1, y), (x - 1, y), (x, y + 1), (x, y - 1) })
                    if (nx >= 0 && ny >= 0 && nx < size * 2 && ny < size * 2 && map[ny, nx] != 0 && reached.Add((nx, ny)))
                        queue.Enqueue((nx, ny));
            }
            // The end cell sits at (size*2-2, size*2-2), and every open cell must be reached. For
            // size 3 that means 9 cells plus 8 passages, which is 17 open entries in a 6x6 map.
            Assert.Contains((size * 2 - 2, size * 2 - 2), reached);
            Assert.Equal(map.Cast<int>().Count(v => v != 0), reached.Count);
            // The far row and the far column must be all walls.
            Assert.All(Enumerable.Range(0, size * 2), i => Assert.Equal(0, map[size * 2 - 1, i] + map[i, size * 2 - 1]));
            // A perfect maze: size² cells joined by size² - 1 passages.
            Assert.Equal(size * size * 2 - 1, reached.Count);
        }
    }
}
