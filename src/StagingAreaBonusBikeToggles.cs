/*
 * On awake, turns one group of objects on and another off depending on whether a bike unlock was
 * just flagged or the chosen bike type is already unlocked in the save data.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class StagingAreaBonusBikeToggles : MonoBehaviour
{
    public BikeType bikeToGet;

    public GameObject[] onWhenGotBike;

    public GameObject[] onWhenDidntGetBike;

    private void Awake()
    {
        bool gotBike = StageAdvancer.GotBikeUnlock;
        if (!gotBike)
        {
            if ((bikeToGet == BikeType.CoreAI && DataManager.saveData.unlockedCoreAI) || (bikeToGet == BikeType.Cyborg && DataManager.saveData.unlockedCyborg) || (bikeToGet == BikeType.Scarab && DataManager.saveData.unlockedScarab) || (bikeToGet == BikeType.Spartan && DataManager.saveData.unlockedSpartan))
            {
                gotBike = true;

            }
        }
        foreach (GameObject thing in onWhenGotBike)
        {
            thing.SetActive(gotBike);
        }
        foreach (GameObject thing in onWhenDidntGetBike)
        {
            thing.SetActive(!gotBike);
        }

        // Clears the static flag once read, so later checks depend only on the saved unlock flags.
        StageAdvancer.GotBikeUnlock = false;
    }
}
