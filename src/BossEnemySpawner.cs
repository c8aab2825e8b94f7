/*
 * Spawns a boss's minions from a weighted list of WaveEnemy components on the same object. Update
 * enforces the concurrency cap, the total limit and the interval, and on each due spawn only fires
 * an animator trigger. SpawnAndPlaceEnemy, or SpawnAndCoupleEnemy followed later by DecoupleEnemy,
 * create and position the instances, and they are not called from this class. The fields enemy,
 * enemySpawn and enemyCouplingSetup hold the most recent pick so that DecoupleEnemy can finish it,
 * and live instances are tracked in currentSpawns until they are destroyed or deactivated.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BossEnemySpawner : MonoBehaviour {

    public Follower follower;
    public CoupledSource spawnSource;

    public int maxConcurrentSpawns = 2;
    [Tooltip("Set to negative for infinite spawns.")]
    public int maxSpawns = -1;
    public float spawnInterval;
    public Transform spawnPoint;

    public string spawnTrigger;
    public ParticleSystem spawnParticles;

    public bool awardsPoints;

    private bool spawning;
    /// <summary>
    /// Turning spawning on pushes the next spawn a full interval out, so no spawn fires on the
    /// frame it is enabled.
    /// </summary>
    public bool Spawning { 
        get
        {
            return spawning;
        }
        set
        {
            spawning = value;
            if (spawning)
            {
                nextSpawn = Time.time + spawnInterval;
            }
        }
    }

    /// <summary>
    /// True only with a finite limit, once that many spawns have been counted and every tracked
    /// spawn is gone; with maxSpawns -1 it stays false.
    /// </summary>
    public bool SpawnsDepleted
    {
        get
        {
            return maxSpawns >= 0 && spawned >= maxSpawns && currentSpawns.Count == 0;
        }
    }

    public bool ActiveSpawns
    {
        get
        {
            return currentSpawns.Count > 0;
        }
    }

    protected Animator spawnAnimator;

    protected WaveEnemy[] enemyList;

    protected float nextSpawn;
    /// <summary>
    /// Counts animator triggers fired, not instances created; ResetSpawnCount sets it back to zero.
    /// </summary>
    protected int spawned;

    protected Transform enemySpawn;

    protected int removeSpawnIndex;
    /// <summary>
    /// Live spawns checked against maxConcurrentSpawns; a flyer chain counts as a single entry, its
    /// root.
    /// </summary>
    protected List<GameObject> currentSpawns;

    protected WaveEnemy enemy;
    protected CouplingSetup enemyCouplingSetup;
    

    private void Awake()
    {
        enemyList = GetComponents<WaveEnemy>();
        spawnAnimator = GetComponent<Animator>();
        currentSpawns = new List<GameObject>();
        nextSpawn = Time.time + spawnInterval;
    }

    protected virtual void Update()
    {
        //clear out list for spawn npcs no longer present
        removeSpawnIndex = -1;
        // Only the first missing or inactive entry is found, so at most one slot frees up per
        // frame.
        for (int i = 0;  i < currentSpawns.Count; i++)
        {
            if (currentSpawns[i] == null || !currentSpawns[i].activeSelf)
            {
                removeSpawnIndex = i;
                break;
            }
        }

        if (removeSpawnIndex >= 0)
        {
            currentSpawns.RemoveAt(removeSpawnIndex);
        }

        // While the cap is reached, the timer keeps being pushed out, so a freed slot still waits
        // a full interval before the next trigger.
        if (currentSpawns.Count >= maxConcurrentSpawns)
        {
            nextSpawn = Time.time + spawnInterval;
        }

        if (Spawning && currentSpawns.Count < maxConcurrentSpawns)
        {
            if (Time.time >= nextSpawn)
            {
                if (maxSpawns < 0 || spawned < maxSpawns)
                {
                    // Only the animator is triggered here; this method creates no instance, yet
                    // the spawn is counted now.
                    spawnAnimator.SetTrigger(spawnTrigger);
                    nextSpawn = Time.time + spawnInterval;
                    ++spawned;
                }
            }
        }
    }

    public void SpawnAndPlaceEnemy()
    {
        enemy = GetRandomPick();
        enemySpawn = Instantiate(enemy.prefab);
        currentSpawns.Add(enemySpawn.gameObject);
        Follower fspawn = enemySpawn.GetComponent<Follower>();
        // The spawn point's world offset from the boss's current path point, handed to the
        // movement or chain so the spawn starts at the spawn point rather than on the path.
        Vector3 originOffset = (spawnPoint.transform.position - follower.PointAtDistance);
        if (fspawn != null)
        {
            fspawn.StartDistance = follower.DistanceOnPath;
            EnemyPartManager epm = enemySpawn.GetComponent<EnemyPartManager>();
            if (epm != null)
            {
                epm.ConfigureByName(enemy.variant, awardsPoints);

            }
            else
            {
                Debug.LogError(enemy.name + " does not have a part manager.");
                // The instance is already in currentSpawns at this point, so it keeps taking a
                // concurrency slot until it is destroyed or deactivated.
                return;
            }
            EnemyMovement[] movements = enemySpawn.GetComponentsInChildren<EnemyMovement>(true);
            bool found = false;
            // Exactly one movement stays enabled: the first whose patternName matches. Every other
            // one is disabled, later matches included. With an empty pattern this loop is skipped
            // and nothing is disabled.
            if (!string.IsNullOrEmpty(enemy.pattern))
            {
                foreach (EnemyMovement em in movements)
                {
                    if (!found && enemy.pattern == em.patternName)
                    {
                        em.enabled = true;
                        found = true;
                        em.SetLocalPosition(originOffset);
                    }
                    else
                    {
                        em.enabled = false;
                    }
                }
            }
            //use default pattern if none found.
            if (!found && movements.Length > 0)
            {
                movements[0].enabled = true;
                movements[0].SetLocalPosition(originOffset);
            }
            if (WaveHandler.enemySpawned != null)
            {
                WaveHandler.enemySpawned(enemySpawn.gameObject);
            }
            if (spawnParticles != null)
            {
                spawnParticles.Play();
            }
        } else
        {
            //Currently, flyer chains are only being used with companion ais.  With them, it is assumed
            //that the spawn position is to be where the chain is ulitmately guarding, meaning the first spawns
            //are actually behind that location by several distances.  Now that we have a function that not only spawns
            //the chain but also configures it, including movements, so we just return that array instead.
            FlyerChainSpawner fcs = enemySpawn.GetComponent<FlyerChainSpawner>();
            // Objects without a Follower are treated as chain roots; an object with neither
            // component is left unconfigured.
            if (fcs != null)
            {
                // Only the root is tracked in currentSpawns; each returned member is reported to
                // WaveHandler, and the particles replay once per member.
                GameObject[] spawns = fcs.ConfigureChain(enemy.variant, enemy.pattern, follower.DistanceOnPath, originOffset, awardsPoints);

                foreach (GameObject spawn in spawns)
                {
                    if (WaveHandler.enemySpawned != null)
                    {
                        WaveHandler.enemySpawned(spawn);
                    }
                    if (spawnParticles != null)
                    {
                        spawnParticles.Play();
                    }
                }
            }
        }
    }

    public void SpawnAndCoupleEnemy()
    {
        enemy = GetRandomPick();
        // Parented to the spawn point, so it moves with the boss until DecoupleEnemy detaches it.
        enemySpawn = Instantiate(enemy.prefab, spawnPoint.transform);
        currentSpawns.Add(enemySpawn.gameObject);
        // Source and spawner are set before Coupled, so they are already in place when setting
        // Coupled to true invokes onCouple.
        enemyCouplingSetup = enemySpawn.GetComponent<CouplingSetup>();
        if (enemyCouplingSetup != null)
        {
            enemyCouplingSetup.Source = spawnSource;
            enemyCouplingSetup.CoupledSpawner = this;
            enemyCouplingSetup.Coupled = true;
        }
        EnemyPartManager epm = enemySpawn.GetComponent<EnemyPartManager>();
        if (epm != null)
        {
            epm.ConfigureByName(enemy.variant, awardsPoints);

        }
        else
        {
            Debug.LogError(enemy.name + " does not have a part manager.");
            return;
        }
    }

    /// <summary>
    /// Acts only on the most recently coupled spawn. It detaches the spawn with its world pose
    /// kept, then positions it like SpawnAndPlaceEnemy, except that the offset adds the pick's
    /// spawnOffset and the follower's current distance is moved as well.
    /// </summary>
    public void DecoupleEnemy()
    {
        // An already detached spawn has no parent, so a repeated call does nothing.
        if (enemySpawn.parent == null)
        {
            return;
        }
        enemySpawn.SetParent(null, true);
        Follower fspawn = enemySpawn.GetComponent<Follower>();
        Vector3 originOffset = (spawnPoint.transform.position - follower.PointAtDistance + enemy.spawnOffset);
        if (fspawn != null)
        {
            fspawn.StartDistance = follower.DistanceOnPath;
            fspawn.SetDistanceOnPath(follower.DistanceOnPath);
            EnemyMovement[] movements = enemySpawn.GetComponentsInChildren<EnemyMovement>(true);
            bool found = false;
            if (!string.IsNullOrEmpty(enemy.pattern))
            {
                foreach (EnemyMovement em in movements)
                {
                    if (!found && enemy.pattern == em.patternName)
                    {
                        em.enabled = true;
                        found = true;
                        em.SetLocalPosition(originOffset);
                    }
                    else
                    {
                        em.enabled = false;
                    }
                }
            }
            //use default pattern if none found.
            if (!found && movements.Length > 0)
            {
                movements[0].enabled = true;
                movements[0].SetLocalPosition(originOffset);
            }
            if (WaveHandler.enemySpawned != null)
            {
                WaveHandler.enemySpawned(enemySpawn.gameObject);
            }
            if (spawnParticles != null)
            {
                spawnParticles.Play();
            }
        }
        else
        {
            //Currently, flyer chains are only being used with companion ais.  With them, it is assumed
            //that the spawn position is to be where the chain is ulitmately guarding, meaning the first spawns
            //are actually behind that location by several distances.  Now that we have a function that not only spawns
            //the chain but also configures it, including movements, so we just return that array instead.
            FlyerChainSpawner fcs = enemySpawn.GetComponent<FlyerChainSpawner>();
            if (fcs != null)
            {
                GameObject[] spawns = fcs.ConfigureChain(enemy.variant, enemy.pattern, follower.DistanceOnPath, originOffset, awardsPoints);

                foreach (GameObject spawn in spawns)
                {
                    if (WaveHandler.enemySpawned != null)
                    {
                        WaveHandler.enemySpawned(spawn);
                    }
                    if (spawnParticles != null)
                    {
                        spawnParticles.Play();
                    }
                }
            }
        }
        // Clearing Coupled last fires onDecouple with the source and unlinks the spawner, so later
        // TriggerDecouple calls return early.
        if (enemyCouplingSetup != null)
        {
            enemyCouplingSetup.Coupled = false;
        }
    }

    public void ResetSpawnCount()
    {
        spawned = 0;
        nextSpawn = Time.time + spawnInterval;
    }

    /// <summary>
    /// Picks by waveWeights[0]. Weights A=3, B=1 and C=2 give a total of 6 and a roll from 0 to 5:
    /// 0–2 picks A, 3 picks B and 4–5 picks C. If B is flagged priority, only B is eligible, and
    /// picking it clears the flag so the next pick uses all three. Returns null when the total is
    /// zero.
    /// </summary>
    protected virtual WaveEnemy GetRandomPick()
    {
        int totalWeight;
        bool priorityOnly;
        totalWeight = GetTotalWaveWeight(out priorityOnly);
        if (totalWeight == 0)
        {
            return null;
        }
        else
        {
            int accWeight;
            // Integer Random.Range excludes the upper bound, so the roll runs from 0 to
            // totalWeight-1 and the running sum reaches past it.
            int pickRandom = Random.Range(0, totalWeight);

            accWeight = 0;

            foreach (WaveEnemy we in enemyList)
            {
                if (we.priority || !priorityOnly)
                {
                    accWeight += we.waveWeights[0];
                    if (pickRandom < accWeight)
                    {
                        //use up the priority
                        we.priority = false;
                        return we;
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// If priority-flagged entries have a positive combined weight, returns only that sum and sets
    /// priorityOnly; otherwise, including when every priority weight is zero, returns the full
    /// total.
    /// </summary>
    protected virtual int GetTotalWaveWeight(out bool priorityOnly)
    {
        int total = 0;
        int totalPriority = 0;

        priorityOnly = false;

        foreach (WaveEnemy x in enemyList)
        {
            total += x.waveWeights[0];
            if (x.priority)
            {
                totalPriority += x.waveWeights[0];
            }
        }

        if (totalPriority > 0)
        {
            priorityOnly = true;
            return totalPriority;
        }

        return total;
    }
}
