/*
 * Decides once per run whether to spawn a bike hauler through the TrafficHandler on the same
 * object, and separately records whether the key power-up was collected so a later
 * ConfirmBikeUnlock call can unlock a bike. At the set elapsed time the hauler is queued only if
 * the enemy score is at least scoreForHaulerSpawn and god mode is off. Runs that start with time
 * already elapsed, or from a checkpoint, never spawn it. Confirming with the key saves the unlock,
 * may grant the all-bikes achievement and flags StageAdvancer.
 */
using UnityEngine;

public class BikeUnlockHandler : MonoBehaviour
{
    public Transform bikeHaulerPrefab;

    public BikeType unlockableType;

    public float scoreForHaulerSpawn;
    [Tooltip("Must have above score within this time to spawn the hauler on the stage.")]
    public float timeForHaulerSpawn;

    private TrafficHandler handler;

    /// <summary>
    /// Set only by the key power-up event; ConfirmBikeUnlock does nothing while it is false.
    /// </summary>
    private bool gotKey;
    /// <summary>
    /// Latches once the time threshold has been checked, so the score test runs only at that
    /// moment.
    /// </summary>
    private bool hitSpawnTime;
    /// <summary>
    /// Also set when the decision is not to spawn, so true means "nothing more to do", not only
    /// "hauler exists".
    /// </summary>
    private bool spawnedHauler;

    private void OnEnable()
    {
        PowerUp.gotBikeUnlockKey += GotKey;
    }
    private void OnDisable()
    {
        PowerUp.gotBikeUnlockKey -= GotKey;
    }

    // Start is called before the first frame update
    void Start()
    {
        handler = GetComponent<TrafficHandler>();

        // Mid-stage or checkpoint starts mark both flags done, so Update never tests the score or
        // creates the hauler.
        if(ScoreEvaluator.ElapsedTime > 0f || ScoreEvaluator.runFromCheckpoint)
        {
            hitSpawnTime = true;
            spawnedHauler = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!hitSpawnTime)
        {
            if(ScoreEvaluator.ElapsedTime >= timeForHaulerSpawn)
            {
                hitSpawnTime = true;
                // With timeForHaulerSpawn 30 and scoreForHaulerSpawn 5000, an EnemyScore of 4000
                // at 30 s skips the hauler for the rest of the run, even if the score rises later.
                if (ScoreEvaluator.EnemyScore < scoreForHaulerSpawn || DataManager.saveData.godMode)
                {
                    spawnedHauler = true;
                }
            }
        }

        if (hitSpawnTime && !spawnedHauler)
        {
            // A failed CreateVehicle leaves spawnedHauler false, so creation is retried every
            // frame until it succeeds.
            if (handler.CreateVehicle(bikeHaulerPrefab))
            {
                spawnedHauler = true;
            }
        }
    }

    private void GotKey(PowerUpType type)
    {
        if(type == PowerUpType.Key)
        {
            gotKey = true;
        }
    }

    public void ConfirmBikeUnlock()
    {
        if (gotKey)
        {
            // Save new bike as unlocked
            if(unlockableType == BikeType.CoreAI)
            {
                DataManager.saveData.unlockedCoreAI = true;
            }
            else if(unlockableType == BikeType.Cyborg)
            {
                DataManager.saveData.unlockedCyborg = true;
            }
            else if(unlockableType == BikeType.Scarab)
            {
                DataManager.saveData.unlockedScarab = true;
            }
            else if (unlockableType == BikeType.Spartan)
            {
                DataManager.saveData.unlockedSpartan = true;
            }

            // Counts unlocks saved in earlier sessions too, so the achievement fires on whichever
            // confirm completes the set of four.
            if (DataManager.saveData.unlockedCoreAI &&
                DataManager.saveData.unlockedCyborg &&
                DataManager.saveData.unlockedSpartan &&
                DataManager.saveData.unlockedScarab)
            {
                AchievementManager.Unlock("allbikes");
            }

            DataManager.Save();

            StageAdvancer.GotBikeUnlock = true;
        }
    }
}
