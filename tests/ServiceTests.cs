/*
 * Drives a Session with text commands, then checks its Status line or counts lines in its console
 * Output. Output keeps everything written since the Session was built, across restarts. Calling
 * Start again builds a new host over the same prefs folder, so the tests can check what survives a
 * restart. Billing.answerPaid is static, so its value carries into every later purchase in the
 * process.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine.Purchasing;
using Xunit;

public class ServiceTests
{
    /// <summary>
    /// Regex.Escape makes the text match literally, so the parentheses in a line like head (0,0)
    /// are not read as a pattern.
    /// </summary>
    private static int _Count(Session s, string text) => Regex.Matches(s.Output.ToString(), Regex.Escape(text)).Count;

    [Fact]
    public void SettingsPanelControlsSilenceAndTuneTheGame_AndSurviveARestart()
    {
        using var s = new Session().Start();
        s.Do("settings");
        Assert.Contains("Settings", s.Status);
        // At sensitivity 0.5 one swipe leaves the head at (0,0), while at 1 the same swipe reaches
        // (2,0).
        s.Do("sound off", "haptic off", "move-sensitivity 0.5", "tap", "swipe right");
        Assert.Contains("head (0,0)", s.Status);
        s.Do("move-sensitivity 1", "swipe right");
        Assert.Contains("head (2,0)", s.Status);
        // With sound and haptics off, none of the actions above wrote a Sound: or Haptic: line.
        Assert.Equal(0, _Count(s, "Sound:") + _Count(s, "Haptic:"));
        s.Do("rewind-sensitivity 0.25");
        // The restart reads the stored prefs, and move sensitivity is 1 because the later change
        // replaced 0.5.
        s.Start();
        var thirdParty = s.Host.ThirdParty;
        Assert.True(thirdParty.soundDisabled.Value && thirdParty.hapticDisabled.Value);
        Assert.Equal((1f, 0.25f), (thirdParty.moveSensitivity.Value, thirdParty.rewindSensitivity.Value));
        s.Do("reset-settings");
        s.Start();
        Assert.Equal(1f, s.Host.ThirdParty.rewindSensitivity.Value);
    }

    [Fact]
    public void NoAdsPurchaseAnsweredUnpaidChangesNothing_APaidOneRemovesAdsForGood()
    {
        using var s = new Session().Start();
        s.Do("noads");
        Assert.Contains("Purchase noads: unpaid", s.Output.ToString());
        Assert.False(s.Data.IsNoAds);
        Assert.Contains("NoAdsButton", s.Status);
        Billing.answerPaid = true;
        s.Do("noads");
        Assert.Contains("Ad: banner hidden", s.Output.ToString());
        Assert.DoesNotContain("NoAdsButton", s.Status);
        // After a restart the banner stays hidden, so no-ads is kept in the prefs folder.
        s.Start();
        Assert.True(s.Host.Container.Resolve<MaxMediation>().IsBannerHidden);
        Assert.DoesNotContain("NoAdsButton", s.Status);
    }

    /// <summary>Rounds are 10 s challenges, the interval 15 s: blocked at first, shown once it lifts,
    /// blocked again after a shown ad, and never with no-ads.</summary>
    [Fact]
    public void InterstitialsFollowRoundsOutsideTheirBlock_AndNeverWithNoAds()
    {
        using var s = new Session(("isChallenging", true), ("interstitialInterval", 15), ("currentStage", 2)).Start();
        s.Data.ChallengeCountDown = 10f;
        // Each round is a tap, a 10.1 s wait that outlasts the 10 s countdown, and another tap.
        // Round one ends near 10.1 s, inside the 15 s block. Round two ends near 20.2 s, after the
        // block, so one ad shows. Round three ends about 10 s after that ad and is blocked again.
        void Round() => s.Do("tap", "wait 10.1", "tap");
        Round();
        Assert.Equal(0, _Count(s, "Ad: interstitial shown"));
        Round();
        Assert.Equal(1, _Count(s, "Ad: interstitial shown"));
        Assert.Contains("IS Shown", s.Output.ToString());
        Assert.Contains("FB IS Group=default", s.Output.ToString());
        Round();
        Assert.Equal(1, _Count(s, "Ad: interstitial shown"));
        // The 20 s wait below lifts the block, so only no-ads can stop round four's ad.
        s.Host.ThirdParty.isNoads.Value = true;
        s.Do("wait 20");
        Round();
        Assert.Equal(1, _Count(s, "Ad: interstitial shown"));
    }

    [Fact]
    public void AnalyticsLogAccessOnce_ActivateOnResume_AndGameTryOnPlay()
    {
        using var s = new Session().Start();
        s.Do("pause", "resume", "tap");
        Assert.Equal(1, _Count(s, "FB Access Group=default"));
        // ActivateApp appears twice across start, pause and resume, while Access appears only
        // once.
        Assert.Equal(2, _Count(s, "FB ActivateApp"));
        Assert.Contains("FB GameTry Group=default", s.Output.ToString());
    }

    [Fact]
    public void RemoteSettingsOverwriteTheKeysTheyHold_OnlyOnA200Answer()
    {
        // The session is not started yet because Start passes RemoteSettingsFile to the new host,
        // so the path has to be set first.
        using var s = new Session(("currentStage", 2));
        s.RemoteSettingsFile = Path.Combine(s.Folder, "remote.json");
        File.WriteAllText(s.RemoteSettingsFile, "{\"BossPerStage\": 2, \"StageList\": \"3,4,4\", \"UserKey\": \"B\"}");
        s.Start();
        // InterstitialInterval is absent from the answer and keeps 30.
        Assert.Equal((2, "B", 30), (s.Data.BossPerStage, s.Data.UserKey, s.Data.InterstitialInterval));
        Assert.Equal((4, MazeMode.FollowEnemy), (s.Game.ActiveMaze.size, s.Game.ActiveMaze.mode));

        // With an unreadable entry in StageList, BossPerStage still becomes 3 but the maze stays
        // size 4.
        File.WriteAllText(s.RemoteSettingsFile, "{\"BossPerStage\": 3, \"StageList\": \"5,x\"}");
        s.Start();
        Assert.Equal(3, s.Data.BossPerStage);
        Assert.Equal(4, s.Game.ActiveMaze.size);

        File.WriteAllText(s.RemoteSettingsFile, "{\"BossPerStage\": 4}");
        UnityEngine.RemoteSettings.status = 500;
        UnityEngine.RemoteSettings.ForceUpdate();
        Assert.Equal(3, s.Data.BossPerStage);

        // Without a remote file, the values stored earlier remain after the restart.
        s.RemoteSettingsFile = null;
        s.Start();
        Assert.Equal((4, "3,4,4"), (s.Game.ActiveMaze.size, s.Data.StageList));
    }

    [Fact]
    public void MapGeneratorBuildsAndSavesMazes_IndexCountingUpPerSize()
    {
        using var s = new Session();
        s.DataPath = s.Folder;
        File.Copy(Path.Combine(Session.Assets, "GameSettingInstaller.json"), Path.Combine(s.Folder, "GameSettingInstaller.json"));
        Directory.CreateDirectory(Path.Combine(s.Folder, "MazeData", "Challenge"));
        s.Start(toLobby: false);
        // Saves count up per size, giving 4_0 and 4_1, then 5_0, and the challenge save writes
        // Challenge/1.json.
        s.Do("generate 4", "save", "save");
        Assert.Equal((4, MazeMode.Normal), (s.Game.ActiveMaze.size, s.Game.ActiveMaze.mode));
        s.Do("generate 5", "save", "save challenge");
        var saved = Newtonsoft.Json.JsonConvert.DeserializeObject<MazeSerialize>(File.ReadAllText(Path.Combine(s.Folder, "MazeData", "5_0.json")));
        // Cast<int> reads the two-dimensional map row by row, which is the order the saved list is
        // compared in.
        Assert.Equal(System.Linq.Enumerable.Cast<int>(s.Game.ActiveMaze.map), saved.map);
        Assert.True(File.Exists(Path.Combine(s.Folder, "MazeData", "4_1.json")));
        Assert.True(File.Exists(Path.Combine(s.Folder, "MazeData", "Challenge", "1.json")));
    }
}
