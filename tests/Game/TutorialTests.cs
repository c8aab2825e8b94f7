/*
 * Runs the tutorial manager on a plain stage inside the tutorial scene, with Steam started and an
 * achievement manager present. It checks the control locks at the start and that jumping to later
 * steps unlocks them and spawns a crate. It also checks that a full rush meter advances the
 * furthest step, and that the last step unlocks an achievement before StartFirstStage loads the
 * first stage scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Steamworks;
using Xunit;

public class TutorialTests : GameTest
{
    /// <summary>
    /// Steam is stopped after every test because this fixture's test starts it.
    /// </summary>
    public override void Dispose()
    {
        SteamManager.StopSteam();
        base.Dispose();
    }

    /// <summary>The tutorial scene's manager on the plainest stage, with a placer and a prefab for each spawn.</summary>
    static TutorialManager Tutorial(Stage stage)
    {
        var go = stage.Obj("Tutorial");
        go.AddComponent<Animator>();
        go.AddComponent<AudioSource>();
        var tutorial = Stage.Add<TutorialManager>(go);
        tutorial.promptCanvas.AddComponent<LerpAndLook>().trackedObject = stage.Obj("PromptHome").transform;
        (tutorial.leftHand, tutorial.rightHand, tutorial.leftHandlegun, tutorial.rightHandlegun) = (stage.LeftHand, stage.RightHand, stage.LeftGun, stage.RightGun);
        // Every public field typed as a single or repeated roadside placer gets a new placer with
        // one prefab named after the field and a cap of one object.
        foreach (var field in typeof(TutorialManager).GetFields())
        {
            if (field.FieldType == typeof(RoadsideSinglePlacement) || field.FieldType == typeof(RoadsideRepeatedPlacement))
            {
                var placer = stage.Obj(field.Name).AddComponent(field.FieldType);
                Stage.Fill(placer);
                field.FieldType.GetField("prefabs").SetValue(placer, new[] { stage.Prefab(field.Name + "Prefab") });
                field.FieldType.GetField("maxObjects").SetValue(placer, 1);
                field.SetValue(tutorial, placer);
            }
        }
        tutorial.transformers.AddComponent<RoadsideRepeatedPlacement>().prefabs = new[] { stage.Prefab("Transformer") };
        tutorial.lockIndicator = Stage.Add<LockOnIndicator>(stage.Obj("Lock"));
        stage.Player.head.AddComponent<Camera>();
        tutorial.grenadeDispenser = stage.RightHand.grenadeDispenser;
        (tutorial.rushMeterUI, tutorial.comboMeterUI, tutorial.healthMeterUI) = (stage.Meter("Rush", go), stage.Score.comboMeter, stage.Player.healthMeter);
        return tutorial;
    }

    [Fact]
    public void StepsUnlockControlsSpawnAndFinishIntoStageOne()
    {
        SteamManager.StartSteam(906, "Mina");
        new GameObject("Achievements").AddComponent<AchievementManager>();
        DataManager.saveData = new SaveData();
        SceneManager.LoadScene("00_Tutorial");
        var stage = Stage.Build();
        var tutorial = Tutorial(stage);
        var state = tutorial.GetComponent<Animator>();
        stage.Activate();
        Run(0.1f);
        // At the start, holding, turning and firing are all locked, and the start block holds one
        // placed object.
        Assert.True(Hand.HoldLock && Handlegun.TurnLock && stage.RightGun.FireLock);
        Assert.Equal(1, tutorial.startBlock.transform.childCount);

        // Jumping to step 12 unlocks turning and firing.
        tutorial.SetCurrentStep(12);
        Assert.False(Handlegun.TurnLock || stage.RightGun.FireLock);
        tutorial.MissileCrateSpawn();
        // The crate is taken as the missile placer's newest child, which must be active.
        var crate = tutorial.missilePlacer.transform.GetChild(tutorial.missilePlacer.transform.childCount - 1);
        Assert.True(crate.gameObject.activeInHierarchy);

        tutorial.SetCurrentStep(19);
        // A full rush meter at step 19 is expected to advance FurthestStep to 20.
        Slomo.SlomoEnergy = Slomo.instance.slomoMaxEnergy;
        Run(0.1f);
        Assert.Equal(20, state.GetInteger("FurthestStep"));

        tutorial.SetCurrentStep(28);
        // Reaching step 28 unlocks the "tutorial" achievement without yet leaving the tutorial
        // scene.
        Assert.True(SteamUserStats.GetAchievement("tutorial", out bool unlocked) && unlocked);
        Assert.Equal("00_Tutorial", SceneManager.GetActiveScene().name);
        tutorial.StartFirstStage();
        Run(0.1f);
        Assert.Equal("01_Downtown", SceneManager.GetActiveScene().name);
    }
}
