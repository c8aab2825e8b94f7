/*
 * Runs TrafficHandler on a built stage with one parked car prefab. It listens to the static
 * vehicleSpawned event and checks that cars appear 40 ahead in free lanes, change lane between
 * spawns, and are reused once despawned. It also checks that spawning stops when every lane is
 * full, and that a lull marker lets a zero wave cap spawn under the lull cap.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TrafficTests : GameTest
{
    /// <summary>A running stage with a traffic handler whose vehicles are parked (cruise speed 0), so the player passes them.</summary>
    static (Stage, TrafficHandler) Traffic(float spacing, int cap, int lullCap = 20)
    {
        var stage = Stage.Build();

        var car = stage.Prefab("Car", typeof(Follower));
        // A speed of 0 parks every car, so the moving player overtakes them and they fall behind
        // into the despawn range.
        car.GetComponent<Follower>().speed = 0f;
        var mover = Stage.Add<TrafficMovement>(stage.Obj("Body", car));
        mover.speedVariation = 0f;
        mover.lateralForce = 5f;
        var traffic = Stage.Add<TrafficHandler>(stage.Obj("Traffic"));
        traffic.vehicleChoices = new PrefabPicks { availableChoices = new List<PrefabPick> { new PrefabPick { prefab = car.transform } } };
        traffic.avgSpacing = spacing;
        traffic.spacingVariation = 0f;
        traffic.placeAheadDistance = 40f;
        traffic.despawnDistance = 20f;
        // A reuse chance of 1 means despawned cars are always reused rather than new ones being
        // made.
        traffic.reuseChance = 1f;
        traffic.maxVehiclesDuringWave = cap;
        traffic.maxVehiclesDuringLull = lullCap;
        stage.Activate();
        Run(0.1f);
        return (stage, traffic);
    }

    [Fact]
    public void VehiclesSpawnInFreeLanesAheadAndAreRecycledBehind()
    {
        var spawns = new List<(GameObject car, bool isNew, float ahead, int lane)>();
        // Records each spawn's lead over the player and its lane. The lane is read from the car's
        // TrafficMovement child.
        TrafficHandler.OnVehicleSpawned onSpawn = (car, at, isNew) => spawns.Add((car, isNew, at - Player.DistanceOnPath, car.GetComponentInChildren<TrafficMovement>().CurrentLane));
        TrafficHandler.vehicleSpawned += onSpawn;
        try
        {
            Traffic(0.5f, 3);
            Run(3.1f);
        }
        finally
        {
            // The handler is removed in finally so the static event does not keep this test's
            // list.
            TrafficHandler.vehicleSpawned -= onSpawn;
        }
        // With a cap of 3, the first three spawns are new cars and the next two are reused, so
        // only three distinct objects exist.
        Assert.Equal(new[] { true, true, true, false, false }, spawns.ConvertAll(s => s.isNew));
        Assert.Equal(3, new HashSet<GameObject>(spawns.ConvertAll(s => s.car)).Count);
        for (int i = 0; i < spawns.Count; i++)
        {
            // Every spawn lands 40 ahead of the player, matching placeAheadDistance.
            Assert.Equal(40f, spawns[i].ahead, 2);
            Assert.InRange(spawns[i].lane, 1, IncrementalRoadMesh.Lanes);
            // Lanes must lie from 1 to Lanes, and two spawns in a row never share a lane.
            if (i > 0) Assert.NotEqual(spawns[i - 1].lane, spawns[i].lane);
        }
    }

    [Fact]
    public void NoVehicleSpawnsWhenEveryLaneIsTaken()
    {
        var (_, traffic) = Traffic(100f, 10);
        var lanes = new HashSet<int>();
        for (int i = 0; i < IncrementalRoadMesh.Lanes; i++)
        {
            Assert.True(traffic.SpawnVehicle());
            // The frame after each call lets the car take its lane, which is then read from the
            // static lastLaneUsed.
            Run(1f / 60f);
            lanes.Add(TrafficHandler.lastLaneUsed);
        }
        Assert.Equal(IncrementalRoadMesh.Lanes, lanes.Count);
        // Once every lane holds a car, SpawnVehicle returns false and the car count stays at
        // Lanes.
        Assert.False(traffic.SpawnVehicle());
        Run(1f / 60f);
        Assert.Equal(IncrementalRoadMesh.Lanes, Object.FindObjectsOfType<TrafficMovement>().Length);
    }

    [Fact]
    public void LullMarkerRaisesTheCapAndSpawnsAtOnce()
    {
        // A wave cap of 0 blocks every spawn until the lull marker switches to the lull cap of 1.
        var (stage, _) = Traffic(100f, 0, 1);
        Assert.Empty(Object.FindObjectsOfType<TrafficMovement>());
        stage.Music.OnTimelineMarker("LullA");
        Run(1f / 60f);
        Assert.Single(Object.FindObjectsOfType<TrafficMovement>());
    }
}
