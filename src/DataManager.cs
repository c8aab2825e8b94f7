using UnityEngine;
using System;
using System.IO;

public enum BikeType { Shima, Cyborg, CoreAI, Spartan, Scarab };

/*
    The save data, stored encrypted on disk through DataManager.
*/
[Serializable]
public class SaveData
{
    // Runner game
    public int arcadeHighScore;
    public BikeType bikeType;
    public float primaryR;
    public float primaryG;
    public float primaryB;
    public float secondaryR;
    public float secondaryG;
    public float secondaryB;
    public float tertiaryR;
    public float tertiaryG;
    public float tertiaryB;
    public int dashColor;
    public bool reloadEmptyOnly;
    public float heightOffset;
    public float headLeanIntensity;
    public float sfxVolumeLevel;
    public float musicVolumeLevel;
    public bool tutorialOn;           // player tutorial on or off
    public bool autoReload;
    public float vignette;

    // hand customization
    public bool laserPointerAlwaysOn;

    public int handType;
    public int leftHandXRotation;
    public int leftHandYRotation;
    public int leftHandZRotation;
    public int rightHandXRotation;
    public int rightHandYRotation;
    public int rightHandZRotation;
    public float leftHandXOffset;
    public float leftHandYOffset;
    public float leftHandZOffset;
    public float rightHandXOffset;
    public float rightHandYOffset;
    public float rightHandZOffset;

    // bools for unlockable bikes
    public bool unlockedCoreAI;
    public bool unlockedCyborg;
    public bool unlockedSpartan;
    public bool unlockedScarab;

    //if the player has won the game once yet
    public bool wonGame;

    // Checkpoint
    public int checkpoint;
    public int checkpointScore;
    // Continue settings
    public bool continueGodMode;
    public bool continueHadDied;

    // Player loadout checkpoint data
    public int checkpointSidearmPower;
    public int checkpointGunPower1;
    public int checkpointGunPower2;
    public int checkpointGunPower3;
    public int checkpointGunPower4;
    public int checkpointGrenade;
    public int checkpointMissiles;

    // s ranking
    public bool sRankS1;
    public bool sRankS2;
    public bool sRankS3;
    public bool sRankS4;
    public bool sRankS5;
    public bool sRankS6;
    public bool sRankS7;

    public int highestClearedStage;
    public int language;

    // Global difficulty multiplier added to player max HP.
    public float difficultyModifier;
    // if player has god mode on
    public bool godMode;
    // Easy mode in options.
    public bool easyMode;
    // Allow for modern displays with high refresh rates.
    public bool highRefreshRate;

    public SaveData()
    {
        // Runner game

        //bools for unlockable bikes
        unlockedCoreAI = false;
        unlockedCyborg = false;
        unlockedSpartan = false;
        unlockedScarab = false;

        arcadeHighScore = 0;
        bikeType = BikeType.Shima;
        primaryR = 0.6037f;
        primaryG = 0.6037f;
        primaryB = 0.6037f;
        secondaryR = 0.5377f;
        secondaryG = 0.0000f;
        secondaryB = 0.0000f;
        tertiaryR = 1f;
        tertiaryG = 0.6023f;
        tertiaryB = 0f;
        dashColor = 0;
        reloadEmptyOnly = false;
        heightOffset = 0f;
        headLeanIntensity = 0f;
        sfxVolumeLevel = 0f;
        musicVolumeLevel = 1f;
        tutorialOn = true;
        autoReload = true;
        checkpoint = 0;
        vignette = 0f;
        godMode = false;

        // s ranking
        sRankS1 = false;
        sRankS2 = false;
        sRankS3 = false;
        sRankS4 = false;
        sRankS5 = false;
        sRankS6 = false;
        sRankS7 = false;

        laserPointerAlwaysOn = true;

        wonGame = false;

        checkpointSidearmPower = (int)PowerUpType.BaseFiring;
        checkpointGunPower1 = (int)PowerUpType.BaseFiring;
        checkpointGunPower2 = (int)PowerUpType.BaseFiring;
        checkpointGunPower3 = (int)PowerUpType.BaseFiring;
        checkpointGunPower4 = (int)PowerUpType.BaseFiring;
        highestClearedStage = 0;

        language = (int)DataManager.SystemLanguageToLanguageId();

        difficultyModifier = 1f;
        easyMode = false;
        highRefreshRate = false;

        handType = -1;
    }
}

// Static access to the save data and its storage on disk.
public static class DataManager
{
    public static SaveData saveData;
    private static string savePath = "";
    public static bool deathlessRun = false;

    /// <summary>
    /// Runs on first access to DataManager; a missing file gives defaults and nothing is written
    /// until Save.
    /// </summary>
    static DataManager()
    {
        //setup path to save data
        savePath = Path.Combine(UnityEngine.Application.persistentDataPath, "Runner");

        // if the file doesn't exist yet instantiate a new saveData object, otherwise open the file and deserialize
        saveData = File.Exists(savePath) ? EncryptedXmlSerializer.Load<SaveData>(savePath) : new SaveData();
    }

    // updates the save file
    public static void Save()
    {
        EncryptedXmlSerializer.Save(savePath, saveData);
    }

    // Returns true if one bike is unlocked.
    public static bool BikeSelectionAvailable()
    {
        return saveData.unlockedCoreAI || saveData.unlockedCyborg || saveData.unlockedSpartan || saveData.unlockedScarab;
    }

    public static StageCheckpoint SavedCheckpoint
    {
        get {
            return (StageCheckpoint)saveData.checkpoint;
        }
    }

    // Updates the current stage and score. Player might arrive at these stages with loadout at next tutorial.
    public static void SetCheckpoint(int score, StageCheckpoint stage)
    {
        //player hit end
        if (stage == StageCheckpoint.StageNone) {
            saveData.checkpointScore = 0;
            saveData.checkpoint = (int)stage;
        }

        //normal stage checkpoint
        else {
            saveData.checkpointScore = score;
            saveData.checkpoint = (int)stage;

            // Player has finalized continue state, hasn't died already, and checkpoint will be where they spawn.
            saveData.continueGodMode = saveData.godMode;
            // continueHadDied is true when the run so far has not been deathless.
            saveData.continueHadDied = !deathlessRun;
            int i = 1;

            // Record sidearm, grenades and missiles.
            saveData.checkpointSidearmPower = (int)Player.SidearmPowerUp;
            saveData.checkpointGrenade = Player.GrenadeCount;
            saveData.checkpointMissiles = Player.MissileCount;

            // Reset main gun power ups to base firing before recording the current ones.
            saveData.checkpointGunPower1 = (int)PowerUpType.BaseFiring;
            saveData.checkpointGunPower2 = (int)PowerUpType.BaseFiring;
            saveData.checkpointGunPower3 = (int)PowerUpType.BaseFiring;
            saveData.checkpointGunPower4 = (int)PowerUpType.BaseFiring;

            foreach (PowerUpType pup in Player.MainGunPowerUps) {
                if (i == 1) {
                    saveData.checkpointGunPower1 = (int)pup;
                } else if (i == 2) {
                    saveData.checkpointGunPower2 = (int)pup;
                } else if (i == 3) {
                    saveData.checkpointGunPower3 = (int)pup;
                } else if (i == 4) {
                    saveData.checkpointGunPower4 = (int)pup;
                }

                i++;
            }
        }

        //update save
        Save();
    }

    // If the language of the device is Japanese it returns Japanese languageID, anything else redirects to English.
    public static LanguageId SystemLanguageToLanguageId()
    {
        if (Application.systemLanguage == SystemLanguage.Japanese) {
            return LanguageId.Japanese;
        }

        return LanguageId.English;
    }

    public static void CompletedStage(int stage, bool sRanked)
    {
        if (sRanked) {
            SRanked(stage);
        }

        // Highest stage only ever rises; replaying a lower stage leaves it unchanged.
        if (saveData.highestClearedStage < stage) {
            saveData.highestClearedStage = stage;
        }

        Save();
    }

    // Marks a stage as S-ranked the first time and counts it toward the achievement.
    private static void SRanked(int stage)
    {
        // Each stage's flag is checked first, so the shared achievement increments at most once
        // per stage; stages outside 1..7 do nothing.
        if (stage == 1 && saveData.sRankS1 == false) {
            AchievementManager.IncrementAchievement("srank");
            saveData.sRankS1 = true;
        }

        else if (stage == 2 && saveData.sRankS2 == false) {
            AchievementManager.IncrementAchievement("srank");
            saveData.sRankS2 = true;
        }

        else if (stage == 3 && saveData.sRankS3 == false) {
            AchievementManager.IncrementAchievement("srank");
            saveData.sRankS3 = true;
        }

        else if (stage == 4 && saveData.sRankS4 == false) {
            AchievementManager.IncrementAchievement("srank");
            saveData.sRankS4 = true;
        }

        else if (stage == 5 && saveData.sRankS5 == false) {
            AchievementManager.IncrementAchievement("srank");
            saveData.sRankS5 = true;
        }

        else if (stage == 6 && saveData.sRankS6 == false) {
            AchievementManager.IncrementAchievement("srank");
            saveData.sRankS6 = true;
        }

        else if (stage == 7 && saveData.sRankS7 == false) {
            AchievementManager.IncrementAchievement("srank");
            saveData.sRankS7 = true;
        }
    }

    public static void DifficultyLevel()
    {
        if (saveData.easyMode == true) {
            // Easy mode halves the multiplier applied to player max HP.
            saveData.difficultyModifier = 0.5f;
        } else {
            saveData.difficultyModifier = 1.0f;
        }
    }

    public static void HighRefreshRate()
    {
    }
}
