/*
 * Checks achievement handling with Steam started through SteamManager under a separate id in each
 * test. Unlocks and counters should reach Steam's user stats and log a successful store, and
 * "everything" should unlock together with the last of the others. Unlocks should be dropped when
 * Steam is not running, when god mode is on, or when stats have not yet arrived.
 * AchievementManager keeps static state, so the constructor empties the unlocked set and sets the
 * private _lastStore back to DateTime.MinValue through reflection, which stops one test's stores
 * from reaching into the next.
 */
using System.Reflection;
using Steamworks;
using UnityEngine;
using Xunit;

public class AchievementTests : GameTest
{
    public AchievementTests()
    {
        AchievementManager.unlockedAchievements.Clear();
        typeof(AchievementManager).GetField("_lastStore", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, System.DateTime.MinValue);
    }

    public override void Dispose()
    {
        // Start starts Steam anew in each test, so it is stopped here before the base teardown.
        SteamManager.StopSteam();
        base.Dispose();
    }

    /// <summary>
    /// Starts Steam for the id, then adds the manager. Run(0.1f) gives the stats time to arrive
    /// unless waitForStats is false; the last theory case skips that wait and expects its unlock to
    /// be dropped.
    /// </summary>
    static void Start(ulong steamId, bool waitForStats = true)
    {
        SteamManager.StartSteam(steamId, "Mina");
        new GameObject("Achievements").AddComponent<AchievementManager>();
        if (waitForStats) Run(0.1f);
    }

    /// <summary>
    /// A failed lookup counts as not achieved, the same as a lookup that reports false.
    /// </summary>
    static bool InSteam(string name) => SteamUserStats.GetAchievement(name, out bool achieved) && achieved;

    [Fact]
    public void UnlocksAndCountersReachSteamAndAreStored()
    {
        Start(903);
        var bottles = new GameObject("Bottles").AddComponent<BottleShooting>();
        // With the target set to 2, the first pop must leave the achievement locked.
        bottles.neededForCheevo = 2;
        bottles.PoppedOne();
        Assert.False(InSteam("bottles"));
        bottles.PoppedOne();
        // srank is a counter: this one increment should show up as stat _srank equal to 1 once Run
        // has let the store happen.
        AchievementManager.IncrementAchievement("srank");
        Run(0.1f);

        Assert.True(InSteam("bottles"));
        Assert.True(AchievementManager.IsUnlocked("bottles"));
        Assert.True(SteamUserStats.GetStat("_srank", out int srank) && srank == 1);
        Assert.Contains("StoreStats - success", Logs);
    }

    [Fact]
    public void EverythingUnlocksWithTheLastOfTheOthers()
    {
        Start(904);
        // Unlocks every name except the first, checks that "everything" is still locked, then
        // unlocks the first. Steam sees "everything" at once, before Run, while the store log is
        // only checked after Run.
        var all = (string[])typeof(AchievementManager).GetField("AllAchieving", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        foreach (var name in all[1..]) AchievementManager.Unlock(name);
        Assert.False(InSteam("everything"));
        AchievementManager.Unlock(all[0]);
        Assert.True(InSteam("everything"));
        Run(0.1f);
        Assert.Contains("StoreStats - success", Logs);
    }

    /// <summary>
    /// Cases, in order: no Steam at all; Steam with stats but god mode on; Steam without waiting
    /// for stats. Each one must leave "credits" locked both locally and in Steam.
    /// </summary>
    [Theory]
    [InlineData(false, false, true)]
    [InlineData(true, true, true)]
    [InlineData(true, false, false)]
    public void UnlocksAreDroppedWithoutSteamStatsOrInGodMode(bool steam, bool godMode, bool waitForStats)
    {
        if (steam) Start(905, waitForStats);
        else new GameObject("Achievements").AddComponent<AchievementManager>();
        DataManager.saveData.godMode = godMode;
        AchievementManager.Unlock("credits");
        Run(0.1f);

        Assert.False(AchievementManager.IsUnlocked("credits"));
        Assert.False(InSteam("credits"));
    }
}
