/*
 * Drives GameMenu and scene flow on stages built with AddMenu. The tests cover opening the title
 * menu and starting play, pausing and unpausing, moving from a finished stage through the loading
 * scene, level select after a cleared stage, and the end-of-game achievement. Menu animator events
 * such as MenuOpenComplete and MenuCloseComplete are called directly. Scene changes are checked
 * through the active scene name after timed runs.
 */
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests : MenuScene
{
    static string ActiveScene => SceneManager.GetActiveScene().name;

    [Fact]
    public void TitleMenuOpensAndPlayLoadsTheFirstStage()
    {
        SceneManager.LoadScene("00_title");
        DataManager.saveData = new SaveData();
        var title = new Stage();
        var menu = AddMenu(title, title: true);
        title.Activate();
        Run(0.1f);
        // The main menu stays hidden until the open animation's event fires.
        Assert.False(menu.mainMenu.activeSelf);

        menu.MenuOpenComplete(); // the menu animator's event
        Run(0.1f);
        Assert.True(menu.mainMenu.activeSelf);
        Assert.False(menu.bikeSelectButton.activeSelf);
        Assert.True(Hand.menuOpen);

        // Play, then skip the incoming call.
        menu.OpenPlayMenu();
        menu.OpenSkipMenu();
        menu.SkipVideo();
        // The scene is still the title at 3 s and the tutorial at 4 s, so the load happens between
        // them. NextStage is then 1.
        Run(3f);
        Assert.Equal("00_title", ActiveScene);
        Run(1f);
        Assert.Equal("00_Tutorial", ActiveScene);
        Assert.Equal(1, StageAdvancer.NextStage);
        Assert.True(menu.startupSource.isPlaying);
    }

    [Fact]
    public void PauseStopsTimeUntilTheMenuIsClosed()
    {
        var stage = Stage.Build();
        var menu = AddMenu(stage, title: false);
        // B in play offers the hand a grenade, from the dispenser the scene holds.
        Player.GrenadeCount = 0;
        stage.Activate();
        Run(0.5f);
        // Pause: B held on the right controller and a click of the left thumbstick.
        void PressPause()
        {
            // B is held first, then the thumbstick is clicked. Both are released before the 1 s
            // run.
            OVRInput.Set(OVRInput.Button.Two, OVRInput.Controller.RTouch, true);
            Run(0.05f);
            OVRInput.Set(OVRInput.Button.PrimaryThumbstick, OVRInput.Controller.LTouch, true);
            Run(0.05f);
            OVRInput.Set(OVRInput.Button.Two, OVRInput.Controller.RTouch, false);
            OVRInput.Set(OVRInput.Button.PrimaryThumbstick, OVRInput.Controller.LTouch, false);
            Run(1f);
        }
        try
        {
            PressPause();
            // Time stops as soon as the game pauses, before the open animation finishes.
            Assert.Equal(0f, Time.timeScale);
            menu.MenuOpenComplete();
            Run(0.1f);
            Assert.True(menu.mainMenu.activeSelf);
            // The trigger presses what the hand's menu pointer highlights: nothing, as no ray hits here.
            OVRInput.Set(OVRInput.Axis1D.PrimaryIndexTrigger, OVRInput.Controller.RTouch, 1f);
            Run(0.1f);
            OVRInput.Set(OVRInput.Axis1D.PrimaryIndexTrigger, OVRInput.Controller.RTouch, 0f);
            Assert.True(menu.mainMenu.activeSelf);

            // B backs out of the main menu, which closes it.
            OVRInput.Set(OVRInput.Button.Two, OVRInput.Controller.RTouch, true);
            Run(0.05f);
            OVRInput.Set(OVRInput.Button.Two, OVRInput.Controller.RTouch, false);
            Assert.False(menu.mainMenu.activeSelf);
            // Closing the page leaves time stopped. Only after MenuCloseComplete is the canvas
            // hidden, the menu flag cleared and the time scale back to 1.
            Assert.Equal(0f, Time.timeScale);
            menu.MenuCloseComplete();
            Run(0.1f);
            Assert.False(menu.canvas.activeSelf);
            Assert.False(Hand.menuOpen);
            Assert.Equal(1f, Time.timeScale);

            // A page opened from the pause menu closes with it.
            PressPause();
            menu.MenuOpenComplete();
            Run(0.1f);
            menu.OpenCredits();
            // Pausing again while the credits are open closes the credits along with the menu.
            PressPause();
            Assert.False(menu.creditsMenu.activeSelf);
        }
        finally
        {
            OVRInput.Set(OVRInput.Button.Two, OVRInput.Controller.RTouch, false);
            OVRInput.Set(OVRInput.Button.PrimaryThumbstick, OVRInput.Controller.LTouch, false);
        }
    }

    [Fact]
    public void CompletedStageGoesThroughTheLoadingSceneToTheNext()
    {
        SceneManager.LoadScene("01_Downtown");
        // NextStage starts at 1. After LevelComplete, 7 s and the open event, the tally shows,
        // NextStage is 2 and the scene is unchanged.
        StageAdvancer.NextStage = 1;
        var stage = new Stage();
        var menu = AddMenu(stage, title: false);
        stage.Activate();
        Run(0.1f);
        menu.LevelComplete(); // bound to the stage's outro
        Run(7f);
        menu.MenuOpenComplete();
        Run(0.1f);
        Assert.True(menu.levelCompleteTally.activeSelf);
        Assert.Equal(2, StageAdvancer.NextStage);
        Assert.Equal("01_Downtown", ActiveScene);

        menu.ConfirmNextScene(); // the tally's continue button
        Run(2f);
        Assert.Equal("XX_LoadScene", ActiveScene);

        var loading = new Stage();
        var advancer = Stage.Add<StageAdvancer>(loading.Obj("StageAdvancer"));
        advancer.sceneNames = new[] { "01_Downtown", "02_Industrial" };
        // The loading stage has two scene names and auto-advances after 2 s. It is still loading
        // at 3 s and shows 02_Industrial at 4 s, so NextStage 2 leads there.
        advancer.autoAdvanceAfterSeconds = 2f;
        loading.Activate();
        Run(3f);
        Assert.Equal("XX_LoadScene", ActiveScene);
        Run(1f);
        Assert.Equal("02_Industrial", ActiveScene);
    }

    [Theory]
    [InlineData(10000, true)]
    [InlineData(0, false)]
    public void ClearedStageOpensInLevelSelect(int enemyScore, bool sRank)
    {
        WaveHandler.ResetCheckpointWave();
        var stage = new Stage();
        var score = Stage.Add<ScoreEvaluator>(stage.Obj("Score"));
        score.comboMeter = stage.Meter("ComboMeter", score.gameObject);
        // Stage 2 has a fastest time of 60 s. 10000 enemy points sets sRankS2; 0 points does not.
        score.stageNumber = 2;
        score.fastestTime = 60f;
        stage.Activate();
        Run(0.1f);
        ScoreEvaluator.NonComboScore(enemyScore);
        score.StageComplete(); // bound to the stage's outro
        Assert.Equal(sRank, DataManager.saveData.sRankS2);

        var title = new Stage();
        var select = Stage.Add<LevelSelectMenu>(title.Obj("LevelSelect"));
        select.menuController = AddMenu(title, title: true);
        // Eight stages with scene names "01" to "08". Each stage gets its own icon object.
        select.stageList = Enumerable.Range(1, 8).Select(i => new LevelSelectStage { displayName = "Stage " + i, sceneName = "0" + i, stageIcon = title.Obj("Icon" + i) }).ToArray();
        select.gameModes = new[] { new GameModeDescription { modeName = "Story" }, new GameModeDescription { modeName = "Cruising" } };
        select.musicList = new[] { new MusicTrack { trackName = "Track" } };
        title.Activate();
        Run(0.1f);
        // From Stage 1, forward goes to Stage 2. Forward again skips to Stage 8.
        select.CycleStage(true);
        Assert.Equal("Stage 2", select.stageLabel.text);
        select.CycleStage(true);
        Assert.Equal("Stage 8", select.stageLabel.text); // stage 3 is still locked
        select.CycleStage(false);
        // The selection goes back to Stage 2 and switches to Cruising mode. Starting loads
        // "02_cruising" and sets NextStage to −1.
        select.CycleMode(true);
        select.StartSelected();
        Run(2f);
        Assert.Equal("02_cruising", ActiveScene);
        Assert.Equal(-1, StageAdvancer.NextStage);
    }

    [Fact]
    public void WinningTheGameUnlocksItsAchievementAndTheEpilogue()
    {
        SteamManager.StartSteam(5005, "Rider");
        try
        {
            var stage = new Stage();
            var outro = Stage.Add<AchievementEventUnlocker>(stage.Obj("Outro"));
            stage.Obj("Achievements").AddComponent<AchievementManager>();
            stage.Activate();
            Run(0.1f);

            // The calls the final stage's outro events make.
            outro.UnlockAchievement("beatgame");
            // Incrementing "srank" raises the "_srank" stat to 1.
            outro.IncrementAchievement("srank");
            outro.GameCompleteCheck();
            Assert.True(AchievementManager.IsUnlocked("beatgame"));
            SteamUserStats.GetStat("_srank", out int sRanks);
            Assert.Equal(1, sRanks);

            var hub = new Stage();
            var epilogue = hub.Obj("Epilogue");
            epilogue.AddComponent<EnableAfterCompletion>();
            hub.Activate();
            // With the game won, EnableAfterCompletion leaves the epilogue active once the hub
            // activates.
            Assert.True(epilogue.activeSelf);
        }
        finally
        {
            SteamManager.StopSteam();
        }
    }
}
