/*
 * Tests carrying a run across sessions and deaths through the static state in ScoreEvaluator,
 * Player, StageAdvancer and WaveHandler. The continue test saves a checkpoint from a hub stage,
 * wipes the carried values, then has the title's ContinueGameManager show the matching stage
 * button and restore score, loadout and next stage. The restart test records a checkpoint
 * mid-stage, loses the loadout, dies and restarts from the menu. It then rebuilds a scene to check
 * that the score evaluator picks up the counted damage and kills.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ContinueTests : MenuScene
{
    [Fact]
    public void ContinueRestoresTheSavedCheckpoint()
    {
        ScoreEvaluator.ClearCurrentScore();
        ScoreEvaluator.SetContinueScore(4200);
        Player.SidearmPowerUp = PowerUpType.Flak;
        Player.MainGunPowerUps.Clear();
        Player.MainGunPowerUps.AddRange(new[] { PowerUpType.Twin, PowerUpType.Burster });
        Player.GrenadeCount = 3;
        Player.MissileCount = 2;
        var hub = new Stage();
        // Activating the hub stage is what lets SetCheckpoint record the current score and loadout
        // against Spaceport.
        Stage.Add<SetCheckpoint>(hub.Obj("Checkpoint")).stageCheckpoint = StageCheckpoint.Spaceport;
        hub.Activate();
        Run(0.1f);

        // A later session starts from the title with nothing carried.
        ScoreEvaluator.ClearCurrentScore();
        Player.SidearmPowerUp = PowerUpType.None;
        Player.MainGunPowerUps.Clear();
        Player.GrenadeCount = Player.MissileCount = 0;
        var title = new Stage();
        var manager = Stage.Add<ContinueGameManager>(title.Obj("Continue"));
        manager.menuController = AddMenu(title, title: true);
        manager.stageButtons = Enumerable.Range(0, 6).Select(i => title.Obj("Stage" + i)).ToArray();
        title.Activate();
        Run(0.1f);
        // Of the six stage buttons, only the second is expected to be active for the Spaceport
        // checkpoint.
        Assert.Equal(new[] { false, true, false, false, false, false }, manager.stageButtons.Select(b => b.activeSelf));

        manager.Continue();
        // Continue runs over time, so 2 s passes before its results and the load scene are
        // checked.
        Run(2f);
        Assert.Equal(4200, ScoreEvaluator.CurrentScore);
        Assert.Equal(PowerUpType.Flak, Player.SidearmPowerUp);
        Assert.Equal(new[] { PowerUpType.Twin, PowerUpType.Burster }, Player.MainGunPowerUps);
        Assert.Equal((3, 2), (Player.GrenadeCount, Player.MissileCount));
        Assert.Equal(3, StageAdvancer.NextStage);
        Assert.Equal("XX_LoadScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void RestartAtCheckpointTakesBackTheLoadoutWithADeathsDamage()
    {
        WaveHandler.ResetCheckpointWave();
        var stage = Stage.Build();
        var menu = AddMenu(stage, title: false);
        // The restart screen waits 0.5 s, which fits inside the following 1 s run.
        menu.waitToDisplayRestart = 0.5f;
        stage.Activate();
        Run(0.1f);
        Player.SidearmPowerUp = PowerUpType.Flak;
        Player.GrenadeCount = 2;
        ScoreEvaluator.NonComboScore(500);
        // The LullBEnd marker records the checkpoint, capturing the Flak sidearm, two grenades and
        // 500 score as they are at that moment.
        stage.Music.OnTimelineMarker("LullBEnd");
        Run(0.1f);
        Player.SidearmPowerUp = PowerUpType.None;
        Player.GrenadeCount = 0;

        menu.Died(); // bound to the player's death
        Run(1f);
        // This stands in for the menu's opening animation finishing, which the restart screen
        // needs before it can show.
        menu.MenuOpenComplete();
        Run(0.1f);
        Assert.True(menu.restartStageDisplay.activeSelf && menu.restartCheckpointButton.activeSelf);
        menu.RestartAtCheckpoint(); // the restart screen's checkpoint button
        Run(2f);
        Assert.Equal(PowerUpType.Flak, Player.SidearmPowerUp);
        Assert.Equal(2, Player.GrenadeCount);

        // The scene reloads: its score evaluator starts again.
        foreach (var go in Object.FindObjectsOfType<GameObject>(true).Where(go => go.transform.parent == null)) Object.Destroy(go);
        var reloaded = new Stage();
        var score = Stage.Add<ScoreEvaluator>(reloaded.Obj("Score"));
        score.comboMeter = reloaded.Meter("ComboMeter", score.gameObject);
        score.sRankTotal = score.aRankTotal = 0f;
        reloaded.Activate();
        Run(0.1f);
        // The death adds 100 to the damage taken, while the 500 enemy score from before the
        // checkpoint survives the reload.
        Assert.Equal(100, ScoreEvaluator.DamageTaken);
        Assert.Equal(500, ScoreEvaluator.EnemyScore);
        Assert.Equal("A", score.OverallRank);
    }
}
