/*
 * Drives the game through a Session with text commands such as tap, swipe, hold and wait. Each
 * test then checks the game state, the status line, the cells drawn and the printed sound, haptic
 * and event lines. Tests that reuse a session call Start again to reload the scene with the data
 * kept.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Stage 0 is 3_0.json: from the start (0,0) a corridor runs right to the corner (2,0),
/// then up to the junction (2,4), whose right-hand branch ends at the end cell (4,4).</summary>
public class PlayTests
{
    [Fact]
    public void TapStartsPlay_SwipesMoveToCornerAndJunction_NotIntoWalls_AndBackErases()
    {
        using var s = new Session().Start();
        s.Do("tap");
        Assert.Equal(GameStates.Playing, s.Game.GameState);
        Assert.Contains("shown: Common InGame", s.Status);
        s.Do("swipe left");
        Assert.Contains("head (0,0)", s.Status);
        // The start (0,0) is walled on the left, so the swipe leaves the head in place and no move
        // sound is printed.
        Assert.DoesNotContain("Sound: Move", s.Output.ToString());
        s.Do("swipe right");
        Assert.Contains("head (2,0)", s.Status);
        // The haptic line must come before the move sound. Carriage returns are removed so the
        // check holds on either line ending.
        Assert.Contains("Haptic: light impact\nSound: Move", s.Output.ToString().Replace("\r", ""));
        s.Do("swipe up");
        // The upward run stops at the junction (2,4) rather than going on. The end cell 4,4 is
        // always listed, even when the trail is fully erased.
        Assert.Equal("0,0 1,0 2,0 2,1 2,2 2,3 2,4 4,4", s.Cells(s.Drawn));
        s.Do("swipe down");
        // Swiping back along the trail erases the run from the junction and leaves the head on the
        // corner.
        Assert.Equal("0,0 1,0 2,0 4,4", s.Cells(s.Drawn));
        Assert.Contains("head (2,0)", s.Status);
    }

    [Fact]
    public void HoldingStillRewindsOneRunAtATime_AtTheRewindSensitivity_AndNeedsTwoCells()
    {
        using var s = new Session().Start();
        // With the default sensitivity, 0.6 s of holding rewinds only the last run, from the
        // junction back to the corner.
        s.Do("tap", "swipe right", "swipe up", "hold 0.6");
        Assert.Contains("head (2,0)", s.Status);
        s.Do("swipe up", "rewind-sensitivity 0.2", "hold 0.8");
        Assert.Contains("head (0,0)", s.Status);
        int sounds = s.Output.ToString().Split("Sound: Move").Length;
        // Once only the start is left there is nothing to rewind, so holding longer prints no
        // further move sound.
        s.Do("hold 1");
        Assert.Equal(sounds, s.Output.ToString().Split("Sound: Move").Length);
        Assert.Equal("0,0 4,4", s.Cells(s.Drawn));
    }

    [Fact]
    public void ReachingTheEndShowsResult_AdvancesTheStage_KeptAfterRestart()
    {
        // The stored stage is seeded as 1 in the session's saved data, so clearing it must raise
        // CurrentStage to 2.
        using var s = new Session(("currentStage", 1)).Start();
        s.Do("tap");
        s.Solve();
        Assert.Equal(GameStates.Result, s.Game.GameState);
        Assert.Equal(2, s.Data.CurrentStage);
        Assert.Contains("Haptic: success\nFB ClearStage Stage=2 Group=default\nSound: Success", s.Output.ToString().Replace("\r", ""));
        Assert.Contains("shown: Common Result", s.Status);
        s.Do("tap");
        Assert.Equal(GameStates.Lobby, s.Game.GameState);
        Assert.Equal(4, s.Game.ActiveMaze.size);
        s.Start();
        Assert.Contains("[Lobby] STAGE  2", s.Status);
    }

    [Fact]
    public void AfterTheLastNormalStage_ChallengesStart_AndAWinCountsUpWithoutTimingOut()
    {
        // Stage 11 is the last normal stage: clearing it turns on challenges but leaves
        // CurrentStage at 11.
        using var s = new Session(("currentStage", 11)).Start();
        s.Do("tap");
        s.Solve();
        Assert.True(s.Data.IsChallenging);
        Assert.Equal(11, s.Data.CurrentStage);
        s.Do("tap");
        Assert.Contains("[Lobby] CHELLENGE 0", s.Status);
        s.Do("tap");
        s.Solve();
        Assert.Equal(1, s.Data.ChallengeCount);
        // After a win, 31 s passes the 30 s challenge time, yet the game stays on Result, so the
        // timer must have stopped.
        s.Host.Run(31f);
        Assert.Equal(GameStates.Result, s.Game.GameState);
    }

    [Fact]
    public void BossTrailCrumblesFromItsFirstCell_AndTheRoundEndsWithOneCellLeft()
    {
        using var s = new Session().Start();
        // At 4.7 s the boss trail has not touched any cell. By 5.0 s the first cell (0,0) is
        // cleared in the map.
        s.Do("tap", "swipe right", "wait 4.7");
        Assert.Equal("0,0 1,0 2,0 4,4", s.Cells(s.Drawn));
        s.Do("wait 0.3");
        Assert.Equal(0, s.Game.ActiveMaze.map[0, 0]);
        s.Do("wait 1.5");
        Assert.Equal(GameStates.Playing, s.Game.GameState);
        Assert.Equal("2,0 4,4", s.Cells(s.Drawn));
        s.Do("wait 0.5");
        Assert.Equal(GameStates.GameOver, s.Game.GameState);
        Assert.Contains("Haptic: failure\nSound: Fail", s.Output.ToString().Replace("\r", ""));
        Assert.Contains("shown: Common GameOver", s.Status);
        s.Do("tap");
        Assert.Equal(GameStates.Lobby, s.Game.GameState);
    }

    [Fact]
    public void ChallengeCountsDownToGameOver_ResettingTheCount()
    {
        // The saved key is spelled chellengeCount, as the data reads it.
        using var s = new Session(("isChallenging", true), ("chellengeCount", 3)).Start();
        s.Do("tap");
        Assert.Contains("time 30", s.Status);
        s.Do("wait 29.95");
        // At 29.95 s the display already shows 0, but the round is still playing until the time
        // passes 30 s.
        Assert.Contains("[Playing] CHELLENGE 3 | time 0", s.Status);
        s.Do("wait 0.1");
        Assert.Equal(GameStates.GameOver, s.Game.GameState);
        Assert.Equal(0, s.Data.ChallengeCount);
    }

    [Fact]
    public void TextEffectsAnimateWhenShown()
    {
        using var s = new Session().Start(toLobby: false);
        var loading = s.Host.Panels["Loading"].GetComponentInChildren<Text>();
        s.Host.Run(0.9f);
        Assert.InRange(loading.color.a, 0.59f, 0.61f);
        s.Host.Run(0.9f);
        Assert.InRange(loading.color.a, 0.99f, 1f);
        s.Host.Run(2.3f);
        s.Do("tap", "swipe right", "swipe up");
        // Moves straight from the junction to the end, so the Result panel appears without a
        // swipe.
        s.Game.TryMoveDirect(new Vector3(1f, 0f));
        var clear = s.Host.Panels["Result"].GetComponentInChildren<Text>().transform;
        // The clear text starts 50 units below its place at scale 1. Within 0.25 s it reaches y 0
        // and scale 1.3.
        Assert.Equal((-50f, 1f), (clear.localPosition.y, clear.localScale.x));
        s.Host.Run(0.25f);
        Assert.Equal((0f, 1.3f), (clear.localPosition.y, clear.localScale.x), new FloatPairComparer());
    }

    /// <summary>
    /// Pairs match when both items differ by less than 1e-4. The constant hash sends every pair to
    /// Equals.
    /// </summary>
    private class FloatPairComparer : System.Collections.Generic.IEqualityComparer<(float, float)>
    {
        public bool Equals((float, float) a, (float, float) b) => System.Math.Abs(a.Item1 - b.Item1) < 1e-4 && System.Math.Abs(a.Item2 - b.Item2) < 1e-4;
        public int GetHashCode((float, float) value) => 0;
    }
}
