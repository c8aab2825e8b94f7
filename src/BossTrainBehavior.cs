/*
 * Drives one car of a multi-car boss train that rides the same path as the player. A manager calls
 * PlaceCar to seat each car and link it to the car placed before it. From then on Update steers
 * the car's speed toward a per-index slot ahead of the player, switches its audio, spawner and
 * turrets by how close its index is to the manager's current adjacent index, and destroys it once
 * it falls far behind. BreakLink stops the car and passes down the chain of carBehind links.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossTrainBehavior : MonoBehaviour
{
    public Follower follower;
    public float minSpeed = 20f, maxSpeed = 200f;
    public BossTrainPartManager partManager;
    public BossTrainEnemySpawner spawner;
    public AudioSource audioLoop;
    public Breakable linkageShield;
    private BossTrainCarManager carManager;
    /// <summary>
    /// Set from PlaceCar's previousCar; BreakLink recurses through it, so breaking one car stops
    /// every car linked behind it.
    /// </summary>
    private BossTrainBehavior carBehind;

    [Tooltip("If this number is positive then the train will automatically advance to the next car after an interval when it comes alongside the player.")]
    public float timeTilAutoAdvance;

    private bool autoAdvancing;
    const float AUTO_ADVANCE_TRIGGER_DISTANCE = 15f;
    const float DISABLE_DISTANCE = -700f;
    public const float LEAD_DISTANCE = 10f;
    public int CarIndex { get; private set; } 
    const float MAX_SPAWN_AHEAD = 300f;
    bool linkBroken;
    float distFromTarget;

    public void PlaceCar(int asssignedIndex, float startDistance, BossTrainCarManager manager, BossTrainBehavior previousCar)
    {
        carManager = manager;
        follower.StartDistance = startDistance;
        // Copying the previous car's speed lets a new car join at the train's pace; the first car,
        // with a null previousCar, keeps its follower's own speed.
        if (previousCar != null)
            follower.speed = previousCar.follower.speed;
        follower.accelerationRate = manager.carAccelerationRate;
        CarIndex = asssignedIndex;
        carBehind = previousCar;
    }

    void Update()
    {
        // Zero when the car sits exactly at its slot plus LEAD_DISTANCE ahead of the player.
        // Example: slot 0, car 30 ahead gives 0 - 30 + 10 = -20, so with the player at 100 the
        // target speed is 80 and the car drops back; the result is clamped to minSpeed..maxSpeed,
        // and a broken link forces 0.
        distFromTarget = BossTrainCarManager.GetTargetDistanceForCar(CarIndex) - (follower.DistanceOnPath - Player.DistanceOnPath) + LEAD_DISTANCE;
        follower.TargetSpeed = linkBroken ? 0f : Mathf.Clamp(Player.Follower.speed + distFromTarget, minSpeed, maxSpeed);

        // If there's a timer on this train's ability to advance, run it but only if you are both active and 
        // below the spawn limit.
        if(!autoAdvancing && timeTilAutoAdvance > 0f && BossTrainCarManager.CurrentAdjacentIndex == CarIndex
            && Mathf.Abs(follower.DistanceOnPath - LEAD_DISTANCE - Player.DistanceOnPath) <= AUTO_ADVANCE_TRIGGER_DISTANCE
            && BossTrainCarManager.SpawnsRemaining <= 0)
        {
            autoAdvancing = true;
            StartCoroutine(StartAutoAdvance());
        }

        // Only cars the fight has already moved past are removed, and only once they trail the
        // player by more than 700 units.
        if (follower.DistanceOnPath - Player.DistanceOnPath < DISABLE_DISTANCE && BossTrainCarManager.CurrentAdjacentIndex > CarIndex)
            Destroy(follower.gameObject);

        if (!linkBroken)
        {
            audioLoop.enabled = BossTrainCarManager.CurrentAdjacentIndex == CarIndex;

            // If I'm adjacent to the boss and the spawner exists and spawner is not already spawning, spawn the babies
            if (spawner != null && !spawner.Spawning && CarIndex - BossTrainCarManager.CurrentAdjacentIndex <= spawner.maxDistanceForSpawn && follower.DistanceOnPath - Player.DistanceOnPath < MAX_SPAWN_AHEAD)
            {
                spawner.Spawning = true;
            }

            if (partManager != null)
            {
                partManager.EnableTurrets(CarIndex - BossTrainCarManager.CurrentAdjacentIndex <= partManager.maxDistanceForTurrets);
            }
        }
    }

    /// <summary>
    /// Called by a child breakable to ensure the point ceases being a point.
    /// </summary>
    public void BreakPoint()
    {
        if (linkageShield != null)
            linkageShield.HitPoints--;
    }

    public void BreakLink()
    {
        // The guard also keeps the recursion through carBehind from revisiting a car.
        if (linkBroken)
            return; // Already broken pre-spawning children

        // Skipped while auto-advancing because StartAutoAdvance calls AdvanceCurrentIndex when its
        // wait ends.
        if(!autoAdvancing)
            carManager.AdvanceCurrentIndex(CarIndex);
        linkBroken = true;

        if (spawner != null)
        {
            spawner.PassOnSpawns();
            spawner.Spawning = false;
        }
        if (partManager != null)
            partManager.EnableTurrets(false);

        if (carBehind != null)
        {
            carBehind.BreakLink();
        }
    }

    public void TrainDefeated()
    {
        BreakLink();
        carManager.BossDefeated();
    }

    IEnumerator StartAutoAdvance()
    {
        yield return new WaitForSeconds(timeTilAutoAdvance);
        // A link broken during the wait left the advance to this coroutine.
        Debug.Log("Auto advance triggered from " + follower.gameObject.name + " index " + CarIndex);
        carManager.AdvanceCurrentIndex(CarIndex);
    }
}
