/*
 * Spawns the boss train's car prefabs one at a time, in list order, and tracks which car the
 * player is currently alongside. Start places an initial batch spaced at fixed steps ahead of the
 * player. After that, each AdvanceCurrentIndex call from a car places one more car and moves the
 * adjacent index forward, which fires the lull, outro and boss milestones as thresholds are
 * passed. Music marker callbacks start waves B and C. The adjacent index, wave number, next-car
 * counters and the pool of handed-over enemies are static, so they are shared across instances and
 * reset in Start. A freight car chosen by index and stage time can carry a bike key, and
 * ConfirmBikeUnlock saves the unlock once that key has been collected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class PowerUpCargo
{
    public PowerUpType type;
    public int carIndex;
}

public class BossTrainCarManager : MonoBehaviour
{
    /// <summary>
    /// Path-distance gap between consecutive cars. Target distances are this value times how many
    /// cars a car sits ahead of the adjacent one.
    /// </summary>
    const float PER_CAR_AHEAD_STEP = 42.0f;
    /// <summary>
    /// Limits only the batch that Start places. Later cars arrive one per AdvanceCurrentIndex call.
    /// </summary>
    public int maxCarsAtOnce = 20;
    public float initialAheadDistance = 50.0f;
    [Tooltip("Assigned here to keep it consistent across cars.")]
    public float carAccelerationRate = 0.5f;

    /// <summary>
    /// Car indices compared against CurrentAdjacentIndex to fire milestones. PlaceCar also uses
    /// lastWaveACar and lastWaveBCar to pick each car's turret set.
    /// </summary>
    public int lastWaveACar;
    public int lastWaveBCar;
    public int lastWaveCCar;
    public int startBossMusicCar;
    public int startBossCar;

    [Tooltip("List of cars from back car to front.")]
    public List<Transform> cars;
    [Tooltip("Use 'points to upgrade' as the car number that it appears on.")]
    public List<PowerUpCargo> powerUpCars;

    /// <summary>
    /// Index of the car the player is beside. Outside of Start's reset to 0, it only ever
    /// increases.
    /// </summary>
    public static int CurrentAdjacentIndex { get; private set; }
    /// <summary>
    /// One-based wave number. Spawners read waveWeights at CurrentWave - 1, so it must stay within
    /// each weights array.
    /// </summary>
    public static int CurrentWave { get; private set; }
    
    /// <summary>
    /// Index into cars of the next prefab to instantiate. Placement stops once it reaches
    /// cars.Count.
    /// </summary>
    static int nextCarIndex;
    /// <summary>
    /// Position in powerUpCars of the next cargo to give out. Entries are consumed strictly in list
    /// order.
    /// </summary>
    static int nextPowerupIndex;
    /// <summary>
    /// Most recently placed car, handed to the next car so each new car is linked to the one behind
    /// it.
    /// </summary>
    BossTrainBehavior previousCar;

    /// <summary>
    /// One-shot flags, so each milestone's events run at most once per manager.
    /// </summary>
    bool ranWaveBEvents;
    bool ranWaveCEvents;
    bool ranLullAEvents;
    bool ranLullBEvents;
    bool ranOutroEvents;

    bool startedBossMusic;
    bool ranBossStartEvents;
    bool gotKey;

    /// <summary>
    /// Enemies handed over by spawners through AssignFreeCars. The list is null until Start creates
    /// it, so the static members that use it need Start to have run first.
    /// </summary>
    static List<GameObject> freeSpawns;
    public static int SpawnsRemaining
    {
        get
        {
            return freeSpawns.Count;
        }
    }

    [Header("Bike Unlock Car Info")]
    public int bikeUnlockCarIndex;
    [Tooltip("Stage time must be less than this when bike unlock car is placed for it to be the bike container.")]
    public float timeForUnlockCarSpawn;

    public BikeType bikeType = BikeType.Cyborg;

    [Header("Train Car Turret Options")]
    public TurretPicks waveATurretOptions;
    public TurretPicks waveBTurretOptions;
    public TurretPicks waveCTurretOptions;

    [Header("Wave Change Events")]
    public UnityEvent onLullA;
    public UnityEvent onWaveB;
    public UnityEvent onLullB;
    public UnityEvent onWaveC;
    public UnityEvent onBossStart;
    public UnityEvent onBossDefeat;

    void OnEnable()
    {
        // Subscriptions are paired with the removals in OnDisable, so a disabled manager stops
        // reacting to music markers and key pickups.
        FMODMusicManager.onMarkerChanged += ChangeMusicMarker;
        PowerUp.gotBikeUnlockKey += GotKey;
    }

    void OnDisable()
    {
        FMODMusicManager.onMarkerChanged -= ChangeMusicMarker;
        PowerUp.gotBikeUnlockKey -= GotKey;
    }

    void Start()
    {
        // A fresh list each Start discards any spawns left from an earlier run.
        freeSpawns = new List<GameObject>();
        // Takes the smaller of the cap and the prefab count; for example, a cap of 20 with 35
        // prefabs places 20.
        int initialCarCount = (maxCarsAtOnce > cars.Count ? cars.Count : maxCarsAtOnce);

        nextCarIndex = 0;
        nextPowerupIndex = 0;
        CurrentWave = 1;
        CurrentAdjacentIndex = 0;

        for (int i = 0; i < initialCarCount; ++i)
        {
            // CurrentAdjacentIndex is 0 here, so car i goes at 42*i + 50: car 0 at 50, car 1 at
            // 92, car 2 at 134.
            PlaceCar(GetTargetDistanceForCar(i) + initialAheadDistance);
        }

        WaveHandler.waveStarted.Invoke(CurrentWave);
    }

    int removeSpawnIndex = -1;
    void Update()
    {
        // Removes at most one null or inactive entry per frame, because the scan stops at the
        // first one found; three stale entries take three frames to clear.
        removeSpawnIndex = -1;
        for (int i = 0; i < freeSpawns.Count; ++i)
        {
            if (freeSpawns[i] == null || !freeSpawns[i].activeSelf)
            {
                removeSpawnIndex = i;
                break;
            }
        }

        if (removeSpawnIndex >= 0)
        {
            freeSpawns.RemoveAt(removeSpawnIndex);
        }
    }

    public static float GetTargetDistanceForCar(int carIndex)
    {
        // Example: car 7 with adjacent index 4 gives 42 * 3 = 126. Cars behind the adjacent one
        // get negative distances.
        return PER_CAR_AHEAD_STEP * (carIndex - CurrentAdjacentIndex);
    }

    public static void AssignFreeCars(List<GameObject> spawns)
    {
        // An empty list is ignored. Any other list is appended as is, so the same object passed
        // twice is counted twice in SpawnsRemaining.
        if (spawns.Count <= 0)
        {
            return;
        }

        freeSpawns.AddRange(spawns);
    }

    public void AdvanceCurrentIndex(int fromIndex)
    {
        if (nextCarIndex < cars.Count)
        {
            // Uses the adjacent index before it is updated below, plus the lead distance and the
            // player's current path position. Example: next car 20 with adjacent 3 gives 17 * 42 =
            // 714, plus the lead distance, plus the player's distance.
            float targetAhead = ((nextCarIndex - CurrentAdjacentIndex) * PER_CAR_AHEAD_STEP) + BossTrainBehavior.LEAD_DISTANCE + Player.DistanceOnPath;
            PlaceCar(targetAhead);
        }

        // A report from a car behind the adjacent one does not move the index. Otherwise the index
        // becomes one past the reporting car.
        if (fromIndex >= CurrentAdjacentIndex)
        {
            CurrentAdjacentIndex = fromIndex + 1;

            // Only the first matching branch in this chain runs per call. If the index jumps past
            // several thresholds at once, the later milestones wait for later calls. Lull A ends
            // the current wave, and wave B only starts when the LullAEnd music marker arrives.
            if (CurrentAdjacentIndex >= lastWaveACar && !ranLullAEvents)
            {
                MasterAudioController.FMODManager.SetParameter(FMODMarker.LullA);
                onLullA?.Invoke();
                WaveHandler.waveEnded.Invoke(CurrentWave);
                ranLullAEvents = true;
            }
            else if (CurrentAdjacentIndex >= lastWaveBCar && !ranLullBEvents)
            {
                MasterAudioController.FMODManager.SetParameter(FMODMarker.LullB);
                onLullB?.Invoke();
                WaveHandler.waveEnded.Invoke(CurrentWave);
                ranLullBEvents = true;
            }
            else if (CurrentAdjacentIndex >= lastWaveCCar && !ranOutroEvents)
            {
                // Unlike the lulls, the outro ends the wave and immediately starts the next wave
                // number itself.
                ranOutroEvents = true;

                WaveHandler.waveEnded.Invoke(CurrentWave);
                CurrentWave += 1;
                WaveHandler.waveStarted.Invoke(CurrentWave);
                MasterAudioController.FMODManager.SetParameter(FMODMarker.Outro);
            }
            else if (CurrentAdjacentIndex >= startBossMusicCar && !startedBossMusic)
            {
                startedBossMusic = true;
                MasterAudioController.FMODManager.StartBossMusic();
            }
            else if (CurrentAdjacentIndex >= startBossCar && !ranBossStartEvents)
            {
                ranBossStartEvents = true;
                MasterAudioController.FMODManager.SetParameter(FMODMarker.WaveA);
                onBossStart?.Invoke();
            }
        }
    }

    public void BossDefeated()
    {
        onBossDefeat?.Invoke();
    }

    void PlaceCar(float placementDistance)
    {
        if (nextCarIndex >= cars.Count)
        {
            return;
        }

        // Each car is instantiated as a child of the manager, from the prefab at nextCarIndex.
        Transform newCar = Instantiate(cars[nextCarIndex], transform);
        BossTrainBehavior newBehavior = newCar.GetComponentInChildren<BossTrainBehavior>(); 
        newBehavior.PlaceCar(nextCarIndex, placementDistance, this, previousCar);

        BossTrainPartManager partManager = newCar.GetComponent<BossTrainPartManager>();
        // A car exactly on a threshold still gets the earlier set. With lastWaveACar 10 and
        // lastWaveBCar 20: car 10 gets A, car 11 gets B, car 21 gets C.
        if (nextCarIndex > lastWaveBCar)
        {
            partManager.AssignTurrets(waveCTurretOptions);
        }
        else if (nextCarIndex > lastWaveACar)
        {
            partManager.AssignTurrets(waveBTurretOptions);
        }
        else
        {
            partManager.AssignTurrets(waveATurretOptions);
        }

        // Only cars whose instantiated name contains "Freight" can carry cargo. Other cars never
        // consume a powerUpCars entry.
        if (newCar.name.Contains("Freight"))
        {
            // The key takes precedence and does not advance nextPowerupIndex, so any pending cargo
            // moves to the next freight car. It is only chosen when the stage time is within the
            // limit and god mode is off.
            if (nextCarIndex == bikeUnlockCarIndex && ScoreEvaluator.ElapsedTime <= timeForUnlockCarSpawn && !DataManager.saveData.godMode)
            {
                newCar.GetComponent<BossTrainPowerUpSpawner>().SetPowerUpType(PowerUpType.Key);
            }
            else if (nextPowerupIndex < powerUpCars.Count && nextCarIndex >= powerUpCars[nextPowerupIndex].carIndex)
            {
                newCar.GetComponent<BossTrainPowerUpSpawner>().SetPowerUpType(powerUpCars[nextPowerupIndex].type);
                nextPowerupIndex += 1;
            }
        }

        WaveHandler.enemySpawned?.Invoke(newCar.gameObject);
        // These two updates come last so the next PlaceCar links to this car and uses the next
        // prefab.
        previousCar = newBehavior;
        nextCarIndex += 1;
    }

    void ChangeMusicMarker(FMODMarker newMarker)
    {
        // CurrentWave increments every time the marker arrives. The events and waveStarted are
        // guarded so they run only on the first arrival.
        if (newMarker == FMODMarker.LullAEnd)
        {
            MasterAudioController.FMODManager.SetParameter(FMODMarker.WaveB);
            CurrentWave += 1;
            if (!ranWaveBEvents)
            {
                onWaveB?.Invoke();
                WaveHandler.waveStarted.Invoke(CurrentWave);
                ranWaveBEvents = true;
            }
        }
        else if (newMarker == FMODMarker.LullBEnd)
        {
            MasterAudioController.FMODManager.SetParameter(FMODMarker.WaveC);
            CurrentWave += 1;
            if (!ranWaveCEvents)
            {
                onWaveC?.Invoke();
                WaveHandler.waveStarted.Invoke(CurrentWave);
                ranWaveCEvents = true;
            }
        }
    }

    void GotKey(PowerUpType type)
    {
        // The pickup event reports every power-up type; only the key sets the flag.
        if (type == PowerUpType.Key)
        {
            gotKey = true;
        }
    }

    public void ConfirmBikeUnlock()
    {
        // Does nothing unless this manager saw the key picked up. If it did, it marks the
        // configured bike unlocked, grants the all-bikes achievement once all four flags are set,
        // saves, and flags the unlock for StageAdvancer.
        if (gotKey)
        {
            switch (bikeType)
            {
                case BikeType.CoreAI:
                    DataManager.saveData.unlockedCoreAI = true;
                    break;
                case BikeType.Cyborg:
                    DataManager.saveData.unlockedCyborg = true;
                    break;
                case BikeType.Scarab:
                    DataManager.saveData.unlockedScarab = true;
                    break;
                case BikeType.Spartan:
                    DataManager.saveData.unlockedSpartan = true;
                    break;
            }

            if (DataManager.saveData.unlockedCoreAI && DataManager.saveData.unlockedCyborg && DataManager.saveData.unlockedSpartan && DataManager.saveData.unlockedScarab)
            {
                AchievementManager.Unlock("allbikes");
            }

            DataManager.Save();
            StageAdvancer.GotBikeUnlock = true;
        }
    }
}
