/*
 * Runs a level's EnemyWave sequence in step with the music markers. Each frame, Update starts,
 * continues or advances the current wave according to its waveState. A wave in Lull is resolved by
 * the last marker received through ChangeMusicMarker, which is subscribed in OnEnable. On a
 * lull-end marker, ChangeMusicMarker also fires the one-shot events and marks the wave Finished.
 * Static members expose the current wave and group, the spawn and wave delegates, a checkpoint
 * that Awake resumes from, and helpers that spawn enemies and pick weighted enemies for the
 * current wave.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using PathCreation;

public class WaveHandler : MonoBehaviour {
	public const float SPAWN_RADIUS = 3f;
	public static LayerMask noSpawnMask = (1 << 0) | (1 << 20) | (1 << 24);
	public static RaycastHit[] spawnOverlaps = new RaycastHit[1];
    public const float AHEAD_CLEAR_DISTANCE = 15f;

    public delegate void OnEnemySpawned(GameObject enemy);
    public delegate void OnWaveChange(int waveNum);

	public PathCreator pathCreator;
    [Tooltip("Skips over lulls if true.")]
    public bool noLulls;
	public EnemyWave[] waves;

	/// <summary>
	/// Zero-based index into waves; events and the waveStarted and waveEnded delegates receive it
	/// plus one.
	/// </summary>
	public static int CurrentWave { get; private set; } = 0;
	public static int CurrentGroup { get; private set; }

    [Header("Wave Change Events")]
    public UnityEvent onWaveA;
    public UnityEvent onLullA;
    public UnityEvent onWaveB;
    public UnityEvent onLullB;
    public UnityEvent onWaveC;
    public UnityEvent onOutro;
    /// <summary>
    /// Index of the wave to resume from, where 0 means no checkpoint. Because it is static it
    /// outlives this instance, and Awake resumes from it.
    /// </summary>
    static int checkpointWave = 0;
	public static OnEnemySpawned enemySpawned;
    public static OnWaveChange waveStarted;
    public static OnWaveChange waveEnded;
	public static WaveEnemy[] enemyList;
    FMODMarker musicMarker;

    bool ranWaveAEvents;
    bool ranLullAEvents;
    bool ranWaveBEvents;
    bool ranLullBEvents;
    bool ranWaveCEvents;
    bool ranOutroEvents;

    void OnEnable() {
        FMODMusicManager.onMarkerChanged += ChangeMusicMarker;
    }

    void OnDisable() {
        FMODMusicManager.onMarkerChanged -= ChangeMusicMarker;
    }

    void Awake() {
		// The static picking helpers read this list, which holds the WaveEnemy components on this
		// object.
		enemyList = GetComponents<WaveEnemy>();
		if (checkpointWave > 0) {
            RestartAtCheckpoint();
        }
        else {
			CurrentWave = 0;
		}
	}

	// Update is called once per frame
	void Update() {
        if (CurrentWave < waves.Length) {
            if (waves[CurrentWave].waveState == WaveState.NotStarted) {
                waves[CurrentWave].StartWave();
                CurrentGroup = waves[CurrentWave].CurrentGroup;
                // The waveStarted and waveEnded delegates are invoked without a null check, so a
                // listener must be attached before waves run.
                waveStarted(CurrentWave+1);
            } else if (waves[CurrentWave].waveState == WaveState.Started) {
                waves[CurrentWave].ContinueWave();
                CurrentGroup = waves[CurrentWave].CurrentGroup;
            } else if (waves[CurrentWave].waveState == WaveState.Lull) {
                // After WaveA or WaveB the matching lull music plays and its event fires once,
                // while the wave stays in Lull until ChangeMusicMarker marks it Finished. After
                // WaveC the outro plays and the wave advances at once.
                if (musicMarker == FMODMarker.WaveA) {
                    MasterAudioController.FMODManager.SetParameter(FMODMarker.LullA);
                    if (!ranLullAEvents) {
                        onLullA?.Invoke();
                        ranLullAEvents = true;
                    }
                }
                else if (musicMarker == FMODMarker.WaveB) {
                    MasterAudioController.FMODManager.SetParameter(FMODMarker.LullB);
                    if (!ranLullBEvents) {
                        onLullB?.Invoke();
                        ranLullBEvents = true;
                    }
                }
                else if (musicMarker == FMODMarker.WaveC) {
                    MasterAudioController.FMODManager.SetParameter(FMODMarker.Outro);
                    waveEnded(CurrentWave+1);
                    // Runs before the increment, so checkpointWave becomes the index of the wave
                    // that follows.
                    SetCheckpoint();
                    CurrentWave++;
                    waveStarted(CurrentWave + 1);
                }
                else if (noLulls) {
                    // When no wave marker matches, noLulls skips the lull; otherwise the wave
                    // waits in Lull.
                    waveEnded(CurrentWave+1);
                    CurrentWave++;
                }
            } else if (waves[CurrentWave].waveState == WaveState.Finished) {
                waveEnded(CurrentWave+1);
                CurrentWave++;
            }
        }
        else if (!ranOutroEvents) {
            // Runs once, after the last wave has been passed.
            onOutro?.Invoke();
            ranOutroEvents = true;
        }
	}

	public static GameObject SpawnAndPlaceEnemy(WaveEnemy enemy, float startDistance, Vector3 spawnOffset) {
        Transform enemyTransform = Object.Instantiate<Transform>(enemy.prefab);

        // Path-following enemies get their part variant and one movement pattern; prefabs without
        // a Follower go to the chain spawner branch.
        Follower follower = enemyTransform.GetComponent<Follower>();
        if (follower != null) {
            follower.StartDistance = startDistance;

            EnemyPartManager partManager = enemyTransform.GetComponent<EnemyPartManager>();
            if (partManager != null) {
                partManager.ConfigureByName(enemy.variant, true);
            }
            else {
                Debug.LogError(enemy.name + " does not have a part manager.");
                // Reports a failed spawn with null when the prefab has a Follower but no part
                // manager.
                return null;
            }

            EnemyMovement[] enemyPatterns = enemyTransform.GetComponentsInChildren<EnemyMovement>(true);
            bool patternActivated = false;

            if (!string.IsNullOrEmpty(enemy.pattern)) {
                for (int p = 0; p < enemyPatterns.Length; p++) {
                    // The first pattern whose patternName matches is enabled and placed at
                    // spawnOffset; every other pattern is disabled, including later duplicates of
                    // the name.
                    if (!patternActivated && enemy.pattern == enemyPatterns[p].patternName) {
                        enemyPatterns[p].enabled = true;
                        patternActivated = true;
                        enemyPatterns[p].SetLocalPosition(spawnOffset);
                    }
                    else {
                        enemyPatterns[p].enabled = false;
                    }
                }
            }
            // If no name matched, or none was requested, the first pattern is enabled; when no
            // name is given, the others keep their prefab state.
            if (!patternActivated && enemyPatterns.Length > 0) {
                enemyPatterns[0].enabled = true;
                enemyPatterns[0].SetLocalPosition(spawnOffset);
            }

            enemySpawned(enemyTransform.gameObject);
        }
        else {
            FlyerChainSpawner chainSpawner = enemyTransform.GetComponent<FlyerChainSpawner>();
            if (chainSpawner != null) {
                // A chain spawner creates several flyers, and each one is reported through
                // enemySpawned.
                GameObject[] spawnedFlyers = chainSpawner.ConfigureChain(enemy.variant, enemy.pattern, startDistance, spawnOffset, true);
                foreach (GameObject flyer in spawnedFlyers) {
                    enemySpawned(flyer);
                }
            }
        }

        // The instantiated object is returned even when it has neither a Follower nor a chain
        // spawner.
        return enemyTransform.gameObject;
    }

    public List<GameObject> CurrentlySpawnedEnemies() {
        // Valid only while CurrentWave is below waves.Length.
        return waves[CurrentWave].GetCurrentGroup().CurrentlyActiveEnemies();
    }

	/// <summary>
	/// Sums waveWeights[CurrentWave] over enemies within the strength range that have a weight for
	/// this wave. If eligible priority enemies carry any weight, only their sum is returned and
	/// priorityOnly is set: weights of A 3, B 5 (priority) and C 2 give 5.
	/// </summary>
	static int GetTotalWaveWeight(float minStrength, float maxStrength, out bool priorityOnly) {
        int totalWeight = 0;
        int priorityWeight = 0; 
        priorityOnly = false;
		//Find the total of wights in the current wave.
		for (int e = 0; e < enemyList.Length; e++) {
			if (enemyList[e].strength >= minStrength && enemyList[e].strength <= maxStrength && enemyList[e].waveWeights.Length > CurrentWave) {
				totalWeight += enemyList[e].waveWeights[CurrentWave];
                if (enemyList[e].priority) {
                    priorityWeight += enemyList[e].waveWeights[CurrentWave];
                }
			}
        }
        //If priority enemies have been added, we will prioritize those
        if (priorityWeight > 0) {
            priorityOnly = true;
            return priorityWeight;
        }

        return totalWeight;
	}

	//
	//	Given the min and max strength allowed, find an enemy with a random weighted chance
	//
	public static WaveEnemy GetRandomPick(float minStrengthAllowed, float maxStrengthAllowed) {
        bool priorityOnly;
		int totalWeight = GetTotalWaveWeight(minStrengthAllowed, maxStrengthAllowed, out priorityOnly);
		if (totalWeight == 0) { 
			return null;
		}

		//Find an enemy by using the weighted average of them.  The lower the weight, the harder it is to be chosen.
		int chosenWeight = Random.Range(0, totalWeight);
        int currentWeight = 0;

        for (int e = 0; e < enemyList.Length; e++) {
            if (enemyList[e].strength >= minStrengthAllowed && enemyList[e].strength <= maxStrengthAllowed && enemyList[e].waveWeights.Length > CurrentWave) {
                if (!priorityOnly || enemyList[e].priority) {
                    //Find any enemy that is this weight or above the chosen weight.
                    currentWeight += enemyList[e].waveWeights[CurrentWave];
                    // Walks cumulative weights: with A 3, B 5 and C 2 (total 10), picks of 0-2
                    // return A, 3-7 return B and 8-9 return C, so each enemy's chance is
                    // proportional to its weight. The same filters as in GetTotalWaveWeight keep
                    // the sum and the walk in step.
                    if (chosenWeight < currentWeight) {
                        //Found the enemy
                        return enemyList[e];
                    }
                }
			}
		}
        
		return null;
	}

    public static void ResetCheckpointWave() {
        checkpointWave = 0;
        ScoreEvaluator.ClearCheckpointStats();
        Player.ClearCheckpointPowerups();
    }

    void SetCheckpoint() {
        // Stores the next wave's index, which RestartAtCheckpoint uses directly as CurrentWave.
        checkpointWave = CurrentWave + 1;
        ScoreEvaluator.SetCheckpointStats();
        Player.SetCheckpointPowerups();
    }

    public void RestartAtCheckpoint() {
        //checkpointWave serves as the last cleared wave.  We need the following wave.
        CurrentWave = checkpointWave;
        //Reset the current group back to the first in case we restarted in a wave.
        CurrentGroup = 0;
        // Sets the music to match the resumed wave: index 1 gets WaveB and index 2 gets WaveC.
        // Beyond that, the music's auto start is skipped and the wave start is announced one frame
        // later from a coroutine.
        if (CurrentWave == 1) {
            MasterAudioController.FMODManager.SetParameter(FMODMarker.WaveB);
        }
        else if (CurrentWave == 2) {
            MasterAudioController.FMODManager.SetParameter(FMODMarker.WaveC);
        }
        else if (CurrentWave > 2) {
            MasterAudioController.FMODManager.SkipAutoStart = true;
            StartCoroutine(DelayedWaveStart());
        }
    }

    IEnumerator DelayedWaveStart() {
        // Waits one frame, so the announcement comes after the restart rather than during Awake.
        yield return null;
        waveStarted(CurrentWave+1);
    }

    void ChangeMusicMarker(FMODMarker newMarker) {
        //Wave is finished - prepare for a lull to happen
        if (newMarker == FMODMarker.LullAEnd) {
            //Prep for next wave as well if we are not on the last one
            if (CurrentWave + 2 < waves.Length) {
                // With 5 waves, a CurrentWave of 2 gives 4 < 5, so WaveB is next; a CurrentWave of
                // 3 gives 5 < 5, which is false, so WaveC is next.
                MasterAudioController.FMODManager.SetParameter(FMODMarker.WaveB);
                if (!ranWaveBEvents) {
                    onWaveB?.Invoke();
                    ranWaveBEvents = true;
                }
            }
            else {
                MasterAudioController.FMODManager.SetParameter(FMODMarker.WaveC);
                if (!ranWaveCEvents) {
                    onWaveC?.Invoke();
                    ranWaveCEvents = true;
                }
            }
            //Wave calls it done without the need to kill more enemies
            waves[CurrentWave].waveState = WaveState.Finished;
        }
        else if (newMarker == FMODMarker.LullBEnd) {
            // The checkpoint is set when the B lull ends, before the current wave is marked
            // finished.
            SetCheckpoint();
            if (CurrentWave + 2 < waves.Length) {
                MasterAudioController.FMODManager.SetParameter(FMODMarker.WaveA);
                if (!ranWaveAEvents) {
                    onWaveA?.Invoke();
                    ranWaveAEvents = true;
                }
            }
            else {
                MasterAudioController.FMODManager.SetParameter(FMODMarker.WaveC);
                if (!ranWaveCEvents) {
                    onWaveC?.Invoke();
                    ranWaveCEvents = true;
                }
            }
            //Wave calls it done without the need to kill more enemies
            waves[CurrentWave].waveState = WaveState.Finished;
        }
        // Stored after handling, so the Lull branch in Update reads the newest marker.
        musicMarker = newMarker;
    }
}
