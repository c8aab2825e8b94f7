/*
 * Saves a profile with a few changed fields and a checkpoint. It checks that the raw file under
 * persistentDataPath does not contain the type name in plain text, then loads the file with
 * EncryptedXmlSerializer and compares the fields.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SaveProfileTests : GameTest
{
    [Fact]
    public void SavedProfileLoadsBackFromTheEncryptedFile()
    {
        DataManager.saveData.bikeType = BikeType.Scarab;
        DataManager.saveData.musicVolumeLevel = 0.25f;
        DataManager.SetCheckpoint(4321, StageCheckpoint.Coast);
        DataManager.Save();

        string path = Path.Combine(Application.persistentDataPath, "Runner");
        Assert.DoesNotContain("SaveData", File.ReadAllText(path));
        var loaded = EncryptedXmlSerializer.Load<SaveData>(path);
        Assert.Equal(BikeType.Scarab, loaded.bikeType);
        Assert.Equal(0.25f, loaded.musicVolumeLevel);
        Assert.Equal(4321, loaded.checkpointScore);
        // The checkpoint is stored as an int, so it is compared against the enum's integer value.
        Assert.Equal((int)StageCheckpoint.Coast, loaded.checkpoint);
    }
}
