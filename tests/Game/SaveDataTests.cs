/*
 * Exercises DataManager's static save state: what a checkpoint stores, and that reaching the end
 * clears it. It also checks that the highest cleared stage never falls, and how easy mode sets the
 * difficulty modifier.
 */
using Xunit;

public class SaveDataTests : GameTest
{
    [Fact]
    public void CheckpointKeepsTheContinueStateUntilTheEnd()
    {
        // A fresh SaveData with godMode on. Together with deathlessRun false, this should set both
        // continue flags at the checkpoint.
        DataManager.saveData = new SaveData { godMode = true };
        DataManager.deathlessRun = false;
        Player.MainGunPowerUps.Clear();
        Player.MainGunPowerUps.Add(PowerUpType.MLaser);
        DataManager.SetCheckpoint(1500, StageCheckpoint.Pitch);
        var save = DataManager.saveData;
        Assert.Equal((StageCheckpoint.Pitch, 1500, true, true), (DataManager.SavedCheckpoint, save.checkpointScore, save.continueGodMode, save.continueHadDied));
        // Four gun slots are stored; the single held power-up fills the first, and the rest are
        // expected as BaseFiring.
        Assert.Equal(new[] { (int)PowerUpType.MLaser, (int)PowerUpType.BaseFiring, (int)PowerUpType.BaseFiring, (int)PowerUpType.BaseFiring }, new[] { save.checkpointGunPower1, save.checkpointGunPower2, save.checkpointGunPower3, save.checkpointGunPower4 });

        // Reaching the end clears the checkpoint, so the title offers no continue.
        DataManager.SetCheckpoint(9000, StageCheckpoint.StageNone);
        // StageNone is read back as None, with the checkpoint score reset to 0.
        Assert.Equal((StageCheckpoint.None, 0), (DataManager.SavedCheckpoint, save.checkpointScore));
    }

    [Fact]
    public void HighestClearedStageOnlyRises()
    {
        DataManager.CompletedStage(3, true);
        // A lower stage afterwards must not lower highestClearedStage. The S-rank flag for each
        // stage follows that call's second argument.
        DataManager.CompletedStage(2, false);
        Assert.Equal(3, DataManager.saveData.highestClearedStage);
        Assert.Equal((false, true), (DataManager.saveData.sRankS2, DataManager.saveData.sRankS3));
    }

    [Theory]
    [InlineData(true, 0.5f)]
    [InlineData(false, 1f)]
    public void EasyModeHalvesTheDamageMultiplier(bool easy, float modifier)
    {
        // The 0.75 starting value is overwritten: 0.5 with easy mode, 1 without.
        DataManager.saveData = new SaveData { easyMode = easy, difficultyModifier = 0.75f };
        DataManager.DifficultyLevel();
        Assert.Equal(modifier, DataManager.saveData.difficultyModifier);
    }
}
