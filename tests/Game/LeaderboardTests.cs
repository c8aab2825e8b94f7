/*
 * Tests uploading and downloading the stage score through SteamManager, and the offline fallback.
 * The constructor resets static scores and uses reflection to clear two private static flags, so
 * the private Init, also called by reflection, runs again as if at load. Dispose stops Steam after
 * each test.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LeaderboardTests : GameTest
{
    public LeaderboardTests()
    {
        Leaderboard.currentUserHighScore = 0;
        ScoreEvaluator.ClearCurrentScore();
        ScoreEvaluator.ClearCheckpointStats();
        // Clearing these flags puts the Leaderboard class back in its uninitialized state for the
        // next Init call.
        foreach (var flag in new[] { "_classInitialized", "_leaderboardInitialized" })
            typeof(Leaderboard).GetField(flag, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
    }

    // Unity calls the [RuntimeInitializeOnLoadMethod] at load.
    static void Init() => typeof(Leaderboard).GetMethod("Init", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

    /// <summary>
    /// Returns a row's rank, tag and score texts in that order, to compare against an expected
    /// triple.
    /// </summary>
    static Text[] Row(GameObject parent, LeaderboardDisplayType table, int index)
    {
        var row = Stage.Add<LeaderboardUIElement>(new GameObject("Row"));
        row.transform.SetParent(parent.transform);
        row.displayedLeaderboard = table;
        row.index = index;
        return new[] { row.rankText, row.gamerTagText, row.scoreText };
    }

    public override void Dispose()
    {
        SteamManager.StopSteam();
        base.Dispose();
    }

    [Fact]
    public void StageScoreIsUploadedAndTheThreeTablesDownloadIt()
    {
        // A first user posts 7000. Steam then restarts as a second user, who ends up first in the
        // local list, ahead of the first user.
        SteamManager.StartSteam(901, "Rival");
        Init();
        Run(0.1f);
        Leaderboard.UpdateScore(7000);
        Run(0.1f);
        SteamManager.StartSteam(902, "Mina");
        Init();
        var stage = Stage.Build();
        stage.Activate();
        Run(0.5f);
        // Adds 3000 points and completes the stage. This uploads the score and sets the saved
        // arcade high score to the current score.
        ScoreEvaluator.NonComboScore(3000);
        stage.Score.StageComplete();
        Run(0.1f);
        var slideshow = Stage.Add<LeaderboardSlideshow>(new GameObject("Leaderboard"));
        var global = Row(slideshow.gameObject, LeaderboardDisplayType.Global, 0);
        var friend = Row(slideshow.gameObject, LeaderboardDisplayType.Friend, 0);
        Run(0.1f);

        Assert.Equal(new[] { "#1", "Mina", ScoreEvaluator.CurrentScore.ToString() }, System.Array.ConvertAll(global, t => t.text));
        Assert.Equal("Mina", friend[1].text);
        Assert.Equal(new[] { "Mina", "Rival" }, Leaderboard.localLeaderboard.ConvertAll(e => e.GamerTag));
        Assert.Equal(ScoreEvaluator.CurrentScore, DataManager.saveData.arcadeHighScore);
        Assert.False(slideshow.offlineScreen.activeSelf);
        Assert.Same(Leaderboard.localLeaderboard, Leaderboard.displayedLeaderboard);
        // After 5 more seconds the slideshow has moved from the local table to the friend table.
        Run(5f);
        Assert.Same(Leaderboard.friendLeaderboard, Leaderboard.displayedLeaderboard);
    }

    [Fact]
    public void WithoutSteamTheBoardShowsOfflineAndTheSavedBest()
    {
        // Steam is never started here. The offline screen shows, and the local row lists the saved
        // best of 4321 rather than the 9000 just passed in.
        DataManager.saveData.arcadeHighScore = 4321;
        Init();
        Leaderboard.UpdateScore(9000);
        var slideshow = Stage.Add<LeaderboardSlideshow>(new GameObject("Leaderboard"));
        var local = Row(slideshow.gameObject, LeaderboardDisplayType.Local, 0);
        Run(0.1f);

        Assert.True(slideshow.offlineScreen.activeSelf);
        Assert.Equal(new[] { "#1", "MINA", "4321" }, System.Array.ConvertAll(local, t => t.text));
    }
}
