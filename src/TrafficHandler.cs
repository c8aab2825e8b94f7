using System.Collections.Generic;
using UnityEngine;

public class TrafficInfo {
    public GameObject trafficObject;
    public Follower follower;
    public TrafficMovement mover;

    public TrafficInfo(GameObject obj) {
        trafficObject = obj;
        follower = obj.GetComponent<Follower>();
        mover = obj.GetComponentInChildren<TrafficMovement>();
    }

    public TrafficInfo(GameObject obj, Follower follow, TrafficMovement tm) {
        trafficObject = obj;
        follower = follow;
        mover = tm;
    }
}

/// <summary>
/// Vehicle lists and limits are static so that static helpers like RecycleVehicle and
/// ClosestActiveVehicle can reach them; Start resets them for each scene.
/// </summary>
public class TrafficHandler : MonoBehaviour {
    // the max number of vehicles during waves
    public int maxVehiclesDuringWave = 10;

    // the max number of vehicles during lull times
    public int maxVehiclesDuringLull = 20;

    public PrefabPicks vehicleChoices;

    // the avg amount of time between each vehicle in seconds
    public float avgSpacing = 2f;

    // the variation of the time between the spacing of vehicles in seconds
    public float spacingVariation = 1f;

    // the closest the player can be laterally to a vehicle and still allow rush zones to spawn
    [Tooltip("The closest the player can be laterally to a vehicle and still allow rush zones to spawn.")]
    public float minimumLateralRushZone = 8f;

    // the distance at which to spawn a vehicle when reusing vehicle objects
    public float placeAheadDistance = 400f;

    // once the player gets at least this far ahead of a vehicle,
    // the vehicle can be removed from the list
    public float despawnDistance = 300f;

    // the chance as a percentage that a vehicle is reused, otherwise it's completely destroyed
    [Range(0f, 1f)]
    public float reuseChance = 0.8f;

    public static float DespawnDistance;

    public static float MinLateralRush;

    private static List<TrafficInfo> vehicles = new List<TrafficInfo>();
    
    private static List<TrafficInfo> toRemove = new List<TrafficInfo>();

    private static float ReuseChance;
    private static int currentMaxVehicle;

    private float nextPlacement;

    private bool isLull = false;

    private bool trafficDone = false;

    public static int lastLaneUsed;

    // for when the vehicle is placed at a certain distance
    public delegate void OnVehicleSpawned(GameObject vehicle, float pathSpawnDistance, bool newVehicle);
    public static OnVehicleSpawned vehicleSpawned;

    private void OnEnable() {
        FMODMusicManager.onMarkerChanged += WaveStateChange;
    }

    private void OnDisable() {
        FMODMusicManager.onMarkerChanged -= WaveStateChange;
    }

    private void Start() {
        trafficDone = false;
        // Entries left from an earlier scene point at objects that are already destroyed, so the
        // list is cleared.
        vehicles.Clear();
        lastLaneUsed = 0;
        DespawnDistance = despawnDistance;
        MinLateralRush = minimumLateralRushZone;
        ReuseChance = reuseChance;
        currentMaxVehicle = maxVehiclesDuringWave;
        nextPlacement = Time.time + avgSpacing + Random.Range(-spacingVariation, spacingVariation);
    }

    private void Update() {
        // if enough time has passed for a new vehicle, spawn one
        if (Time.time >= nextPlacement && !trafficDone) {
            float addTime = avgSpacing + Random.Range(-spacingVariation, spacingVariation);

            if (isLull) {
                // In a lull the gap is scaled by the ratio of wave to lull limits; with 10 and 20
                // vehicles a 2 second gap becomes 1 second.
                addTime = addTime * maxVehiclesDuringWave / maxVehiclesDuringLull;
            }
            
            nextPlacement = Time.time + addTime;
            SpawnVehicle();
        }
    }

    public bool SpawnVehicle() {
        // if we're at the max amount of vehicles
        // then reuse the first vehicle that's inactive
        if (vehicles.Count >= currentMaxVehicle) {
            TrafficInfo inactiveVehicle = null;
            
            foreach (TrafficInfo tInfo in vehicles) {
                if (!tInfo.trafficObject.activeSelf) {
                    inactiveVehicle = tInfo;
                    break;
                }
            }

            if (inactiveVehicle != null) {
                float distanceOnPath = Player.DistanceOnPath + placeAheadDistance;

                if (AssignVehicleLane(inactiveVehicle, distanceOnPath)) {
                    inactiveVehicle.trafficObject.SetActive(true);
                    inactiveVehicle.mover.InitializeValues();
                    inactiveVehicle.follower.SetDistanceOnPath(distanceOnPath);
                    // The final false tells listeners that this is a reused object rather than a
                    // new one.
                    vehicleSpawned(inactiveVehicle.trafficObject, distanceOnPath, false);
                }
                else { // no placement possible
                    return false;
                }
            }
            else { // no vehicle placed
                return false;
            }
        }
        else { // create a whole new vehicle and place it
            return CreateVehicle(vehicleChoices.GetRandomPick(false));
        }

        return true;
    }

    public bool CreateVehicle(Transform vehicle) {
        // The object is created before its lane is known, because the lane check needs its mover's
        // check length; if no lane is free the object is destroyed.
        Transform vehicleTransform = Instantiate(vehicle);
        Follower vehicleFollower = vehicleTransform.GetComponent<Follower>();
        TrafficMovement vehicleMover = vehicleTransform.gameObject.GetComponentInChildren<TrafficMovement>();
        TrafficInfo vehicleInfo = new TrafficInfo(vehicleTransform.gameObject, vehicleFollower, vehicleMover);
        
        float distanceOnPath = Player.DistanceOnPath + placeAheadDistance;

        if (AssignVehicleLane(vehicleInfo, distanceOnPath)) {
            // A new vehicle sets its StartDistance, while a reused one sets its distance directly.
            vehicleFollower.StartDistance = distanceOnPath;
            vehicleMover.InitializeValues();
            vehicles.Add(vehicleInfo);
            vehicleSpawned(vehicleTransform.gameObject, distanceOnPath, true);
        }
        else {
            Destroy(vehicleInfo.trafficObject);
            return false;
        }

        return true;
    }

    // should be called when you want to remove the vehicle from the road:
    // will either deactivate the object or destroy it, based on current vehicle amount and the reuse chance
    public static void RecycleVehicle(GameObject vehicle, bool destroy = false) {
        // Rush zones are detached before the vehicle goes, so they are not destroyed along with it
        // and do not come back with it when it is reused.
        RushZone[] rushZones = vehicle.GetComponentsInChildren<RushZone>(true);

        // deactivate all rush zone children
        foreach (RushZone rz in rushZones) {
            rz.gameObject.transform.parent = null;
            rz.gameObject.SetActive(false);
        }
        
        // destroy the vehicle
        if (destroy || vehicles.Count > currentMaxVehicle || Random.Range(0f, 1f) > ReuseChance) {
            RemoveTrafficInfo(vehicle);
            Destroy(vehicle);
        }
        // recycle it: at random, we'll see this vehicle again later
        else {
            vehicle.SetActive(false);
        }
    }

    public void StopAllTraffic() {
        // A limit of 0 means any vehicle recycled later is destroyed rather than kept.
        currentMaxVehicle = 0;
        trafficDone = true;

        // Vehicles are collected into toRemove first, because removing from a list while iterating
        // over it throws.
        toRemove.Clear();

        foreach (TrafficInfo tInfo in vehicles) {
            if (!tInfo.trafficObject.activeSelf) {
                toRemove.Add(tInfo);
            }
        }
        
        foreach (TrafficInfo tInfo in toRemove) {
            vehicles.Remove(tInfo);
            Destroy(tInfo.trafficObject);
        }
    }
    
    // triggered when the wave state changes from one state to another
    private void WaveStateChange(FMODMarker marker) {
        // After StopAllTraffic the limit stays at 0, but inactive vehicles are still trimmed
        // below.
        if (!trafficDone) {
            // if new state is lull
            if (marker == FMODMarker.LullA || marker == FMODMarker.LullB) {
                currentMaxVehicle = maxVehiclesDuringLull;
                isLull = true;
                // Setting 0 makes the next Update spawn a vehicle at once.
                nextPlacement = 0f; // spawn immediately
            }
            // otherwise, it's a wave of some kind so set max vehicle count to the wave setting
            else if (marker == FMODMarker.WaveA || marker == FMODMarker.WaveB ||
                     marker == FMODMarker.WaveC) {
                currentMaxVehicle = maxVehiclesDuringWave;
                isLull = false;
            }
        }

        // Only inactive vehicles are removed here; active ones above the limit get destroyed later
        // through RecycleVehicle.
        int difference = vehicles.Count - currentMaxVehicle;

        if (difference > 0) {
            toRemove.Clear();

            // get all inactive vehicles - truly, just remove them outright
            foreach (TrafficInfo tInfo in vehicles) {
                if (!tInfo.trafficObject.activeSelf) {
                    toRemove.Add(tInfo);

                    if (toRemove.Count >= difference) {
                        break;
                    }
                }
            }
            
            // remove and destroy inactive vehicles until we hit the new max
            foreach (TrafficInfo tInfo in toRemove) {
                vehicles.Remove(tInfo);
                Destroy(tInfo.trafficObject);
            }
        }
    }

    private static void RemoveTrafficInfo(GameObject vehicle) {
        foreach (TrafficInfo tInfo in vehicles) {
            if (tInfo.trafficObject == vehicle) {
                // Returning right after Remove keeps the foreach from continuing over a list that
                // has just changed.
                vehicles.Remove(tInfo);
                return;
            }
        }
    }

    public static TrafficInfo ClosestActiveVehicle(GameObject ourVehicle, int lane, float fromDistance, float toDistance,
        bool ignorePassUnderVehicles = false) {
        TrafficInfo closestVehicle = null;
        // Starting at toDistance means only vehicles whose back lies before it can count; each
        // match then narrows the window.
        float closestDistance = toDistance;

        foreach (TrafficInfo tInfo in vehicles) {
            // if it's us or the vehicle doesn't meet our pass-through criteria, skip it
            if (tInfo.trafficObject == ourVehicle || (tInfo.mover.canBePassedUnder && ignorePassUnderVehicles)) continue;

            // The vehicle's extent along the path is its follower distance plus the mover's local
            // z, spread by half the check length to each side.
            float otherFront = tInfo.follower.DistanceOnPath + (tInfo.mover.vehicleSideCheckLength / 2f) +
                               tInfo.mover.gameObject.transform.localPosition.z;
            float otherBack = tInfo.follower.DistanceOnPath - (tInfo.mover.vehicleSideCheckLength / 2f) +
                              tInfo.mover.gameObject.transform.localPosition.z;

            // if it's on the lane we want, within our check and is closer than the last vehicle
            if (tInfo.trafficObject.activeSelf && tInfo.mover.CurrentLane == lane && otherFront >= fromDistance && otherBack < closestDistance) {
                closestVehicle = tInfo;
                closestDistance = otherBack;
            }
        }

        return closestVehicle;
    }

    private bool AssignVehicleLane(TrafficInfo vehicleInfo, float pathDistance) {
        bool success = false;
        
        // The direction is chosen once and reused both for stepping off the last lane and for the
        // scan.
        bool incrementIndex = Random.Range(0, 2) < 1;
        // Lanes are numbered from 1 to Lanes, so the random index is shifted up by 1.
        int startIndex = Random.Range(0, IncrementalRoadMesh.Lanes) + 1;
        
        // ensure the same lane isn't used twice in a row
        if (startIndex == lastLaneUsed) {
            if (incrementIndex) {
                startIndex++;

                if (startIndex > IncrementalRoadMesh.Lanes) {
                    startIndex = 1;
                }
            }
            else {
                startIndex--;

                if (startIndex <= 0) {
                    startIndex = IncrementalRoadMesh.Lanes;
                } 
            }
        }

        // loop through all the lanes in a random direction starting from a random index
        // and check if the vehicle can spawn in an empty lane
        for (int i = 0; i < IncrementalRoadMesh.Lanes; i++) {
            // as long as this isn't the first iteration, cycle through the choices
            if (i != 0) {
                if (incrementIndex) {
                    startIndex++;

                    if (startIndex > IncrementalRoadMesh.Lanes) {
                        startIndex = 1;
                    }
                }
                else {
                    startIndex--;

                    if (startIndex <= 0) {
                        startIndex = IncrementalRoadMesh.Lanes;
                    }
                }
            }
            
            TrafficInfo activeVehicle = ClosestActiveVehicle(vehicleInfo.trafficObject, startIndex,
                pathDistance - vehicleInfo.mover.vehicleSideCheckLength / 2f,
                pathDistance + vehicleInfo.mover.vehicleSideCheckLength / 2f);

            if (activeVehicle == null) {
                success = true;
                break;
            }
        }

        if (success) {
            vehicleInfo.mover.TargetLane = startIndex;
            lastLaneUsed = startIndex;
            // The mover is reset to the new lane's offset, so it does not keep the z offset from
            // its previous use.
            vehicleInfo.mover.gameObject.transform.localPosition = new Vector3(vehicleInfo.mover.LaneOffset, 0f, 0f);
        }

        return success;
    }
}
