/*
 * Tests the credits and epilogue scenes: a roadside placer lays credit holders along the road as
 * the player rides, the score credit shows the continued score, smacking credits unlocks a Steam
 * achievement, and the menu moves on to the epilogue. A second test checks that the left grip only
 * crushes in the epilogue. Steam is started inside the test and stopped in Dispose.
 */
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class CreditsTests : GameTest
{
    public override void Dispose()
    {
        SteamManager.StopSteam();
        base.Dispose();
    }

    [Fact]
    public void CreditsLineTheRoadShowTheScoreAndLeadToTheEpilogue()
    {
        SteamManager.StartSteam(907, "Mina");
        new GameObject("Achievements").AddComponent<AchievementManager>();
        // A fresh SaveData keeps an earlier unlock from making the achievement checks pass by
        // default.
        DataManager.saveData = new SaveData();
        ScoreEvaluator.ClearCurrentScore();
        ScoreEvaluator.SetContinueScore(12345);
        var stage = Stage.Build();
        var credits = Stage.Add<RoadsideCreditsPlacer>(stage.Obj("Credits"));
        credits.creditHolderPrefab = stage.Prefab("Credit", typeof(CreditSmack));
        stage.Obj("Text", credits.creditHolderPrefab).AddComponent<Text>();
        // The "<SCORE>" credit is expected to show the 12345 continue score instead of its literal
        // text.
        credits.credits = new[] { new CreditPlacement { spacing = 100f, creditText = "DIRECTOR" }, new CreditPlacement { spacing = 100f, creditText = "<SCORE>" } };
        credits.spawnAheadDistance = 150f;
        credits.menu = Stage.Add<GameMenu>(stage.Obj("Menu"));
        credits.menu.nextStage = "08_Epilogue";
        stage.Activate();
        // The thumbstick is held forward for 2 s and then released, and the test expects both
        // credits placed by then.
        OVRInput.Set(OVRInput.Axis2D.PrimaryThumbstick, OVRInput.Controller.RTouch, new Vector2(0f, 1f));
        Run(2f);
        OVRInput.Set(OVRInput.Axis2D.PrimaryThumbstick, OVRInput.Controller.RTouch, Vector2.zero);

        var placed = credits.GetComponentsInChildren<CreditSmack>();
        Assert.Equal(new[] { "DIRECTOR", "12345" }, placed.Select(c => c.GetComponentInChildren<Text>().text));
        placed[0].Smacked();
        // Smacking the first credit twice is not enough. The achievement is expected only once the
        // second credit is smacked too.
        placed[0].Smacked();
        Assert.False(AchievementManager.IsUnlocked("credits"));
        placed[1].Smacked();
        Assert.True(SteamUserStats.GetAchievement("credits", out bool unlocked) && unlocked);

        Run(5f);
        // After 5 more seconds the menu has loaded its nextStage.
        Assert.Equal("08_Epilogue", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void InTheEpilogueTheLeftGripOnlyCrushes()
    {
        // The epilogue scene is loaded first so the hands are built in that scene's context.
        SceneManager.LoadScene("08_Epilogue");
        var stage = Stage.Build();
        stage.Activate();
        OVRInput.Set(OVRInput.Axis1D.PrimaryHandTrigger, OVRInput.Controller.LTouch, 1f);
        Run(0.2f);
        OVRInput.Set(OVRInput.Axis1D.PrimaryHandTrigger, OVRInput.Controller.LTouch, 0f);

        Assert.True(stage.LeftHand.handAnimator.GetBool("Crushing"));
        // A full grip sets the Crushing animation but attaches the hand to nothing.
        Assert.Null(stage.LeftHand.AttachedTo);
    }
}
