/*
 * Runs an endless series of enemy waves, each built from the inspector settings. Every BuildWave
 * call creates the current wave and then raises the difficulty values for the next one. Update
 * moves the current wave through its states each frame. Once a wave reaches its lull, music
 * markers decide when it finishes: ChangeMusicMarker marks it Finished when a lull section ends,
 * and Update then raises waveEnded, bumps the wave number and builds the next wave. The static
 * enemyList and currentWaveNumber let the static GetRandomPick choose a weighted enemy, which
 * SpawnAndPlaceEnemy instantiates and configures.
 */
using System.Collections.Generic;
using UnityEngine;

public class EndlessWaveHandler : MonoBehaviour
{
    public delegate void OnEnemySpawned(GameObject enemy);
    public delegate void OnWaveChange(int waveNum);

    [Tooltip("Number of enemy groups per wave at the start.")]
    public int startingGroupsPerWave = 4;
    [Tooltip("Group count per wave increases each wave until this group number. Then begins increasing more slowly.")]
    public int groupSizeIncreaseDropAfter = 5;
    [Tooltip("Enemy strength range per group at the start.")]
    public Vector2 startingGroupStrength;
    [Tooltip("How much group strength range increases each wave.")]
    public Vector2 groupStrengthGrowth;
    [Tooltip("Range of min-max enemy spawn strengths the level starts at.")]
    public Vector2 startingStrengthRange;
    [Tooltip("How much the strength range increases each group within a wave.")]
    public Vector2 strengthRangeGrowth;
    [Tooltip("How much the min and max strength range increases with each wave.")]
    public Vector2 strengthRangeWaveGrowth;
    [Tooltip("The highest value the min and max strength range can have.")]
    public Vector2 strengthRangeCap;

    [Tooltip("How long between spawns within a group based on previous spawn's strength.")]
    public float startingSpawnTimeExponent = 1.5f;
    [Tooltip("Multiplier for spawn exponent for each subsequent group within a wave.")]
    public float spawnTimeExponentDropInWave = 0.8f;
    [Tooltip("Multiplier for spawn exponent after each wave.")]
    public float spawnTimeExponentDropBetweenWave = 0.9f;
    public float firstEnemySpawnDelay;

    /// <summary>
    /// Invoked by SpawnAndPlaceEnemy once per follower enemy, or once per flyer when the prefab is
    /// a chain spawner.
    /// </summary>
    public static OnEnemySpawned enemySpawned;
    /// <summary>
    /// waveStarted fires on the frame a wave leaves NotStarted. waveEnded fires before the wave
    /// number is incremented, so both carry the number of the wave concerned.
    /// </summary>
    public static OnWaveChange waveStarted, waveEnded;

    /// <summary>
    /// Filled in Awake from every WaveEnemy component on this object, and static so the static
    /// GetRandomPick can reach it. Array order is the order in which weights are accumulated during
    /// a pick.
    /// </summary>
    public static WaveEnemy[] enemyList;

    public static LayerMask noSpawnMask = 17825793;
    /// <summary>
    /// One-slot hit buffer shared by the spawn sphere casts. A single slot is enough because
    /// callers only test whether the hit count is above zero.
    /// </summary>
    public static RaycastHit[] spawnOverlaps = new RaycastHit[1];

    /// <summary>
    /// Last marker reported by the music manager. Update reads it during a lull to decide which
    /// lull to request, or whether to end the wave at once.
    /// </summary>
    private FMODMarker musicMarker;
    private EnemyWaveEndless CurrentWave;
    /// <summary>
    /// Static and reset to 1 in Awake, so index 1 of waveWeights is the first entry ever used. The
    /// weight lookups read it to pick each enemy's entry.
    /// </summary>
    private static int currentWaveNumber;
    /// <summary>
    /// Set during a lull that follows WaveA (true) or WaveC (false). ChangeMusicMarker reads it
    /// when lull A ends to choose WaveB or WaveC.
    /// </summary>
    private bool fromWaveA;

    private int currentGroupsPerWave;
    /// <summary>
    /// Wave number at which the group count next rises. It is compared with currentWaveNumber + 1
    /// because the count raised in BuildWave takes effect in the following wave.
    /// </summary>
    private int nextGroupSizeIncreaseWave;
    private Vector2 currentGroupStrength;
    private Vector2 currentStrengthRange;
    /// <summary>
    /// Starting values for the next wave. BuildWave copies them into currentStrengthRange and
    /// currentSpawnExponent, which then change from group to group inside that wave.
    /// </summary>
    private Vector2 currentWaveStrengthRange;
    private float currentSpawnExponent;
    private float currentWaveSpawnExponent;

    private void OnEnable()
    {
        FMODMusicManager.onMarkerChanged += ChangeMusicMarker;
    }

    private void OnDisable()
    {
        FMODMusicManager.onMarkerChanged -= ChangeMusicMarker;
    }

    private void Awake()
    {
        enemyList = GetComponents<WaveEnemy>();

        // Reset here because the field is static and would otherwise keep its value from an
        // earlier handler.
        currentWaveNumber = 1;

        currentGroupsPerWave = startingGroupsPerWave;
        nextGroupSizeIncreaseWave = 2;
        currentGroupStrength = startingGroupStrength;
        currentWaveStrengthRange = startingStrengthRange;
        currentWaveSpawnExponent = startingSpawnTimeExponent;
        // BuildWave must run first so that groups[0] exists. Only the first group of the run gets
        // firstEnemySpawnDelay, and startingGroupsPerWave must be at least 1 or the index fails.
        BuildWave();
        CurrentWave.groups[0].initialDelay = firstEnemySpawnDelay;
    }

    /// <summary>
    /// Builds the wave numbered currentWaveNumber from the current settings, then grows them for the
    /// next wave. Within the wave each group's strength range grows and its spawn exponent drops.
    /// </summary>
    private void BuildWave()
    {
        CurrentWave = new EnemyWaveEndless { WaveGroupCount = currentGroupsPerWave, groups = new EnemyGroupEndless[currentGroupsPerWave] };
        currentStrengthRange = currentWaveStrengthRange;
        currentSpawnExponent = currentWaveSpawnExponent;
        for (int g = 0; g < currentGroupsPerWave; g++)
        {
            CurrentWave.groups[g] = new EnemyGroupEndless
            {
                totalStrength = Random.Range(currentGroupStrength.x, currentGroupStrength.y),
                minUnitStrength = currentStrengthRange.x,
                maxUnitStrength = currentStrengthRange.y,
                spawnTimeExponent = currentSpawnExponent
            };
            // Ranges grow per group and are capped component by component. With range (1,2),
            // growth (0.5,1) and cap (3,4), the groups get (1,2), (1.5,3), (2,4), then (2.5,4).
            currentStrengthRange = Vector2.Min(currentStrengthRange + strengthRangeGrowth, strengthRangeCap);
            // Later groups spawn with a smaller exponent: starting at 1.5 with a drop of 0.8, the
            // groups use 1.5, 1.2, 0.96 and so on.
            currentSpawnExponent *= spawnTimeExponentDropInWave;
        }

        // These changes only affect the next BuildWave call. For example, with a between-wave drop
        // of 0.9, the next wave's first group starts at 1.35 instead of 1.5.
        currentGroupStrength += groupStrengthGrowth;
        currentWaveStrengthRange = Vector2.Min(currentWaveStrengthRange + strengthRangeWaveGrowth, strengthRangeCap);
        currentWaveSpawnExponent *= spawnTimeExponentDropBetweenWave;
        // One more group each wave up to groupSizeIncreaseDropAfter, then one wave longer between
        // each further increase.
        if (currentWaveNumber + 1 == nextGroupSizeIncreaseWave)
        {
            currentGroupsPerWave++;
            // With groupSizeIncreaseDropAfter 5 and 4 starting groups: building wave 1 raises the
            // count to 5 for wave 2 and sets the next increase at 2 + max(1, 2) = 4. Building wave
            // 3 raises it to 6 with the next at 4 + 3 = 7. Building wave 6 raises it to 7 with the
            // next at 11.
            nextGroupSizeIncreaseWave += Mathf.Max(1, currentGroupsPerWave - groupSizeIncreaseDropAfter + 2);
        }
    }

    private void Update()
    {
        // Takes one step per frame. The Finished path and the immediate-end path replace
        // CurrentWave through BuildWave, so the next frame acts on the new wave.
        switch (CurrentWave.CurrentWaveState)
        {
            case WaveState.NotStarted:
                CurrentWave.StartWave();
                waveStarted?.Invoke(currentWaveNumber);
                break;
            case WaveState.Started:
                CurrentWave.ContinueWave();
                break;
            case WaveState.Lull:
                // musicMarker only changes in ChangeMusicMarker, so this request repeats every
                // frame until the lull marker arrives. The music runs WaveA, LullA, WaveB, LullB,
                // WaveC, and from then on LullA and WaveC alternate.
                if (musicMarker == FMODMarker.WaveA)
                {
                    MasterAudioController.FMODManager.SetParameter(FMODMarker.LullA);
                    fromWaveA = true;
                }
                else if (musicMarker == FMODMarker.WaveB)
                {
                    MasterAudioController.FMODManager.SetParameter(FMODMarker.LullB);
                }
                else if (musicMarker == FMODMarker.WaveC)
                {
                    MasterAudioController.FMODManager.SetParameter(FMODMarker.LullA);
                    fromWaveA = false;
                }
                else if (musicMarker != FMODMarker.LullA && musicMarker != FMODMarker.LullB)
                {
                    // With neither a wave nor a lull playing there is no lull music to wait for,
                    // so the wave ends at once.
                    waveEnded?.Invoke(currentWaveNumber);

                    currentWaveNumber += 1;
                    BuildWave();
                }
                break;
            case WaveState.Finished:
                waveEnded?.Invoke(currentWaveNumber);

                currentWaveNumber += 1;
                BuildWave();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Instantiates the prefab and configures it according to the component on its root. A Follower
    /// root gets its path start distance, its part variant and one enabled movement, and raises
    /// enemySpawned once. A FlyerChainSpawner root builds its chain and raises enemySpawned for
    /// each flyer. Returns the root object, or null when a Follower root has no EnemyPartManager.
    /// </summary>
    public static GameObject SpawnAndPlaceEnemy(WaveEnemy enemy, float startDistance, Vector3 spawnOffset)
    {
        Transform spawn = Instantiate(enemy.prefab);
        Follower followerComponent = spawn.GetComponent<Follower>();
        if (followerComponent != null)
        {
            followerComponent.StartDistance = startDistance;

            EnemyPartManager partManager = spawn.GetComponent<EnemyPartManager>();
            if (partManager != null)
            {
                partManager.ConfigureByName(enemy.variant, true);
            }
            else
            {
                Debug.LogError(enemy.name + " does not have a part manager.");
                return null;
            }

            // Passing true includes inactive children, so a movement on a disabled child can still
            // be chosen.
            EnemyMovement[] movements = spawn.GetComponentsInChildren<EnemyMovement>(true);
            bool patternSet = false;
            if (!string.IsNullOrEmpty(enemy.pattern))
            {
                // Only the first movement whose patternName matches is enabled and offset. Every
                // other movement, later matches included, is disabled.
                foreach (EnemyMovement movement in movements)
                {
                    if (!patternSet && enemy.pattern == movement.patternName)
                    {
                        movement.enabled = true;
                        patternSet = true;
                        movement.SetLocalPosition(spawnOffset);
                    }
                    else
                    {
                        movement.enabled = false;
                    }
                }
            }

            // Fallback for an empty pattern or no match: the first movement is enabled and offset.
            // With an empty pattern, the other movements keep the enabled state the prefab gave
            // them.
            if (!patternSet && movements.Length > 0)
            {
                movements[0].enabled = true;
                movements[0].SetLocalPosition(spawnOffset);
            }

            enemySpawned(spawn.gameObject);
        }
        else
        {
            FlyerChainSpawner chain = spawn.GetComponent<FlyerChainSpawner>();
            if (chain != null)
            {
                GameObject[] flyers = chain.ConfigureChain(enemy.variant, enemy.pattern, startDistance, spawnOffset, true);

                foreach (GameObject flyer in flyers)
                {
                    enemySpawned(flyer);
                }
            }
        }
        // If the root has neither Follower nor FlyerChainSpawner, the object is only instantiated
        // and returned, and no event fires.
        return spawn.gameObject;
    }

    /// <summary>
    /// Covers only the current group of the current wave, not enemies spawned by earlier groups.
    /// </summary>
    public List<GameObject> CurrentlySpawnedEnemies()
    {
        return CurrentWave.CurrentGroup.CurrentlyActiveEnemies();
    }

    /// <summary>
    /// Sums this wave's weight for every enemy whose strength lies within [minStrength,
    /// maxStrength], inclusive at both ends. Each enemy uses waveWeights[currentWaveNumber], or its
    /// last entry once the wave number passes the array end; with 3 weights, wave 5 uses index 2.
    /// If the eligible priority enemies have any positive weight, only their total is returned and
    /// priorityOnly is set.
    /// </summary>
    private static int GetTotalWaveWeight(float minStrength, float maxStrength, out bool priorityOnly)
    {
        int totalWeight = 0;
        int priorityWeight = 0;
        priorityOnly = false;

        foreach (WaveEnemy enemy in enemyList)
        {
            int weightIndex = enemy.waveWeights.Length > currentWaveNumber ? currentWaveNumber : enemy.waveWeights.Length - 1;

            if (enemy.strength >= minStrength && enemy.strength <= maxStrength)
            {
                totalWeight += enemy.waveWeights[weightIndex];

                if (enemy.priority)
                {
                    priorityWeight += enemy.waveWeights[weightIndex];
                }
            }
        }

        if (priorityWeight > 0)
        {
            priorityOnly = true;
            return priorityWeight;
        }
        else
        {
            return totalWeight;
        }
    }

    /// <summary>
    /// Weighted pick using the same filter and weight index as GetTotalWaveWeight. The integer
    /// Random.Range excludes its upper bound, so randomPoint runs from 0 to maxPoints - 1. With
    /// eligible weights 3 then 1, points 0 to 2 pick the first enemy and point 3 picks the second.
    /// Returns null when the eligible total weight is zero.
    /// </summary>
    public static WaveEnemy GetRandomPick(float minStrengthAllowed, float maxStrengthAllowed)
    {
        bool priorityOnly;
        int maxPoints = GetTotalWaveWeight(minStrengthAllowed, maxStrengthAllowed, out priorityOnly);
        if (maxPoints == 0)
            return null;

        int randomPoint = Random.Range(0, maxPoints);
        int checkedPoints = 0;
        foreach (WaveEnemy enemy in enemyList)
        {
            int weightIndex = enemy.waveWeights.Length > currentWaveNumber ? currentWaveNumber : enemy.waveWeights.Length - 1;

            // This filter must match GetTotalWaveWeight's filter, or checkedPoints would not add
            // up to maxPoints and the pick would be skewed.
            if (enemy.strength >= minStrengthAllowed && enemy.strength <= maxStrengthAllowed && (enemy.priority || !priorityOnly))
            {
                checkedPoints += enemy.waveWeights[weightIndex];
                if (randomPoint < checkedPoints)
                {
                    return enemy;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// When lull A ends, the music moves to WaveB if the lull followed WaveA and to WaveC
    /// otherwise. When lull B ends, it always moves to WaveC. Both cases mark the wave Finished so
    /// the next Update ends it. The marker is stored in every case so Update sees the new section.
    /// </summary>
    private void ChangeMusicMarker(FMODMarker newMarker)
    {
        if (newMarker == FMODMarker.LullAEnd)
        {
            if (fromWaveA)
            {
                MasterAudioController.FMODManager.SetParameter(FMODMarker.WaveB);
            }
            else
            {
                MasterAudioController.FMODManager.SetParameter(FMODMarker.WaveC);
            }
            CurrentWave.CurrentWaveState = WaveState.Finished;
        }
        else if (newMarker == FMODMarker.LullBEnd)
        {
            MasterAudioController.FMODManager.SetParameter(FMODMarker.WaveC);
            CurrentWave.CurrentWaveState = WaveState.Finished;
        }

        musicMarker = newMarker;
    }
}
