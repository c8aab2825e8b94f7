using UnityEngine;

/// <summary>
/// Steers one traffic vehicle: tracks its distance to the player, matches or passes slower traffic
/// ahead, pulls over when hit and hands itself back to TrafficHandler once left behind. The
/// Follower on the parent moves it along the path; this transform only moves sideways within the
/// road.
/// </summary>
public class TrafficMovement : MonoBehaviour {
    
    private const float MAX_OOB_TIME = 0.2f;
    private const float CONSTRAIN_TIME = 1.0f;
    private const float MIN_COLLISION_DAMAGE_INTERVAL = 0.50f;
    public const float TAILGATE_DISTANCE = 35.0f;
    private const float PULL_OVER_SPEED = 4.0f;

    [Tooltip("Animator for various vehicle interactions.")]
    public Animator vehicleAnim;
    [Tooltip("The variation in cruise speed (m/s) this vehicle might have.")]
    public float speedVariation = 4.0f;
    [Tooltip("Speed the vehicle moves laterally.")]
    public float lateralForce = 2000.0f;
    [Tooltip("If true, this vehicle will never be re-used after it has been passed by the player.")]
    public bool neverRecycle = false;

    [Header("Traffic Detection Variables")]
    [Tooltip("How far ahead to look for other traffic to know whether to change lanes.")]
    public float trafficLookAheadDistance = 50.0f;
    [Tooltip("Minimum time between traffic look ahead checks.")]
    public float lookAheadInterval = 0.50f;
    [Tooltip("Time before next look ahead after changing lane.")]
    public float lookAheadAfterLaneChange = 2.0f;
    [Tooltip("How long an area to the side to look for traffic in when considering lane change.")]
    public float vehicleSideCheckLength = 10.0f;
    [Tooltip("Chance the vehicle changes lanes vs slowing down if it finds a slower vehicle ahead of it.")]
    [Range(0.0f, 1.0f)]
    public float laneChangeChance = 0.20f;

    [Tooltip("Indicator that this vehicle is small enough to pass under.")]
    public bool canPassUnder = false;
    [Tooltip("Indicator for smaller vehicles that this is a large vehicle with space to pass under.")]
    public bool canBePassedUnder = false;
    
    private float cruiseSpeed;
    private float actualSpeed;
    private TrafficMovement matchingSpeedTarget;
    private Follower follower;
    private float forwardDistance;
    private float rightDistance;
    private float nextLookAhead;
    private float oobDuration;
    
    /// <summary>
    /// Whether this vehicle is currently "pulling over" due to taking a hit or voluntarily.
    /// </summary>
    /// <value>True if pulling over.</value>
    public bool PullingOver { get; set; }
    /// <summary>
    /// The index of the lane the vehicle is currently attempting to get to.
    /// One-indexed.
    /// </summary>
    /// <value>The target lane.</value>
    public int TargetLane
    {
        get { return lane; }
        set
        {
            lane = value;
            // Lane numbers wrap instead of clamping: 0 becomes Lanes and Lanes + 1 becomes 1, so a
            // caller stepping past an edge ends up in the opposite edge lane.
            if (value < 1)
                lane = IncrementalRoadMesh.Lanes;
            else if (value > IncrementalRoadMesh.Lanes)
                lane = 1;
        }
    }
    /// <summary>
    /// Whether the traffic needs to perform a lane change more rapidly than normal.
    /// Useful for cutting people off.
    /// </summary>
    /// <value><c>true</c> if urgent lane change; otherwise, <c>false</c>.</value>
    public bool UrgentLaneChange { get; set; }
    /// <summary>
    /// Gets the local lane offset, where (0, 0, 0) is the left of the centerline.
    /// </summary>
    /// <value>The lane offset.</value>
    public float LaneOffset { get { return (TargetLane - (IncrementalRoadMesh.Lanes + 1) / 2.0f) * IncrementalRoadMesh.LaneWidth; } }
    /// <summary>
    /// The current movement speed of this vehicle along the path.
    /// </summary>
    /// <value>The current speed.</value>
    public float CurrentSpeed { get { return follower.speed; } set { follower.speed = value; } }
    /// <summary>
    /// Which lane the vehicle is currently in, derived from its local position relative to its parent.
    /// </summary>
    /// <value>The current lane.</value>
    public int CurrentLane { get { return Mathf.RoundToInt(transform.localPosition.x / IncrementalRoadMesh.LaneWidth + (IncrementalRoadMesh.Lanes + 1) / 2.0f); } }
    public float RightOfPlayerDistance { get { return rightDistance; } }
    /// <summary>
    /// Gets the distance on path, generally for recycling purposes.
    /// This is the front of the vehicle (parent's perspective) on the path.
    /// </summary>
    /// <value>The distance on path.</value>
    public float DistanceOnPath { get { return follower.DistanceOnPath; } }

    private int lane;

    /// <summary>
    /// Initializes the vehicle's movement parameters.
    /// Call if transform is reset.
    /// </summary>
    public void InitializeValues()
    {
        // The Follower and base cruise speed are fetched only once, so a re-initialisation
        // re-rolls the speed variation around the same base instead of compounding it.
        if (follower == null)
        {
            follower = transform.parent.GetComponent<Follower>();
            cruiseSpeed = follower.speed;
        }
        
        matchingSpeedTarget = null;
        PullingOver = false;
        // With speedVariation 4 and a base of 30, actual speed falls between 26 and 34.
        actualSpeed = cruiseSpeed + UnityEngine.Random.Range(-speedVariation, speedVariation);
        follower.speed = actualSpeed;
    }
    
    private void Start ()
    {
        InitializeValues();
	}
	
    private void Update ()
    {
        forwardDistance = follower.DistanceOnPath - Player.DistanceOnPath;

        // Lateral offset relative to the player's position across the road; positive means this
        // vehicle is to the player's right.
        rightDistance = transform.localPosition.x - Player.RoadCenterDistance;
        
        //  If we fall behind the normal recycle boundary, check: if we're below 0.0f,
        //  we probably just got reset because the path ended... regardless, we should be recycled then.
        if (follower.DistanceOnPath <= 0.0f)
            TrafficHandler.RecycleVehicle(transform.parent.gameObject, neverRecycle);
        else if (forwardDistance < -TrafficHandler.DespawnDistance)   //  We're out of bounds...
        {
            // The vehicle must stay past the despawn boundary for more than MAX_OOB_TIME in a row
            // before it is recycled, so a single frame of jitter does not pull it; returning in
            // bounds resets the timer.
            oobDuration += Time.deltaTime;
            
            if (oobDuration > MAX_OOB_TIME)
                TrafficHandler.RecycleVehicle(transform.parent.gameObject, neverRecycle);
        }
        else
            oobDuration = 0.0f;
        
        // A pulled-over vehicle only brakes to a stop once it reaches an edge lane; until then it
        // keeps its speed while moving across.
        if (PullingOver && (CurrentLane == 1 || CurrentLane == IncrementalRoadMesh.Lanes))
        {
            follower.TargetSpeed = 0.0f;
        }
        else if (matchingSpeedTarget != null && matchingSpeedTarget.gameObject.activeInHierarchy)
        {
            // Once the vehicle ahead leaves this lane, speed matching stops and cruise speed comes
            // back.
            if (matchingSpeedTarget.CurrentLane != CurrentLane)
            {
                matchingSpeedTarget = null;
                follower.TargetSpeed = actualSpeed;
            }
            else
            {
                // Gap between the two vehicles, less half of each side-check length. Example: 40
                // apart with lengths of 10 each gives a gap of 30.
                float gap = (matchingSpeedTarget.follower.DistanceOnPath - follower.DistanceOnPath) - (vehicleSideCheckLength + matchingSpeedTarget.vehicleSideCheckLength) / 2;

                // Inside tailgate range the target speed scales down with the gap: a gap of 17.5
                // gives half the leader's speed, and a zero or negative gap gives zero or less.
                if (gap < TAILGATE_DISTANCE)
                    follower.TargetSpeed = matchingSpeedTarget.CurrentSpeed * (gap / TAILGATE_DISTANCE);
                else
                    follower.TargetSpeed = matchingSpeedTarget.CurrentSpeed;
            }
        }
        else
            follower.TargetSpeed = actualSpeed;

        Vector3 lateralForceDir = GetLateralForceDirection();

        //  == Lateral Force ==

        Vector3 myMovingProgress = transform.InverseTransformDirection(new Vector3(0.0f, transform.localPosition.y, 0.0f));
        // Removes the local y offset while adding the sideways step for this frame.
        transform.position = transform.position - myMovingProgress + lateralForceDir * Time.deltaTime;
        
        // Urgency lasts only until the target lane is reached.
        if (CurrentLane == TargetLane)
            UrgentLaneChange = false;
	}

    /// <summary>
    /// Calculates the lateral force direction vector based on tracker distance and pull-over status.
    /// </summary>
    /// <returns>The lateral force direction.</returns>
    Vector3 GetLateralForceDirection()
    {
        Vector3 lateralForceDir = Vector3.zero;
        float targetDistance;

        // The look-ahead runs at most once per lookAheadInterval and never while pulling over; it
        // clears any earlier speed-match target first.
        if (!PullingOver && Time.time >= nextLookAhead)
        {
            nextLookAhead = Time.time + lookAheadInterval;

            matchingSpeedTarget = null;

            float checkStart = follower.DistanceOnPath + transform.localPosition.z;
            TrafficInfo otherInLane = TrafficHandler.ClosestActiveVehicle(follower.gameObject, CurrentLane, checkStart, checkStart + trafficLookAheadDistance, canPassUnder);

            if (otherInLane != null && otherInLane.mover.CurrentSpeed < CurrentSpeed)
            {
                // A lane change is forced when the vehicle ahead is pulling over or is more than
                // 10 m/s slower; otherwise it happens with probability laneChangeChance. When no
                // change happens, or it fails, this vehicle follows the one ahead.
                if (Random.Range(0.0f, 1.0f) <= laneChangeChance ||
                    otherInLane.mover.PullingOver ||
                    otherInLane.mover.CurrentSpeed + 10.0f < CurrentSpeed)
                {
                    if (!ChangeLane())
                        matchingSpeedTarget = otherInLane.mover;
                    else
                        nextLookAhead = Time.time + lookAheadAfterLaneChange;
                }
                else
                    matchingSpeedTarget = otherInLane.mover;
            }
        }
        
        targetDistance = LaneOffset - transform.localPosition.x;

        // Within one unit of the lane centre the push scales with the remaining distance so the
        // vehicle eases in; farther out it moves at full lateralForce.
        if (Mathf.Abs(targetDistance) < 1)
            lateralForceDir = targetDistance * follower.transform.right * lateralForce;
        else
            lateralForceDir = follower.transform.right * lateralForce * (targetDistance > 0 ? 1 : -1);
        
        if (PullingOver || UrgentLaneChange)
            lateralForceDir *= PULL_OVER_SPEED;

        return lateralForceDir;
    }

    /// <summary>
    /// Returns true only when a target lane was set. The direction tried first is a coin flip, and
    /// the other side is tried if the first is blocked or the vehicle is at an edge.
    /// </summary>
    bool ChangeLane()
    {
        // A small vehicle that is currently under a vehicle it can pass beneath does not change
        // lanes.
        if (canPassUnder)
        {
            float checkStart = follower.DistanceOnPath + transform.localPosition.z;
            TrafficInfo thisTraffic = TrafficHandler.ClosestActiveVehicle(follower.gameObject, CurrentLane, checkStart - 0.1f, checkStart + 0.1f, false);

            if (thisTraffic != null && thisTraffic.mover.canBePassedUnder)
                return false;
        }

        if (Random.Range(0.0f, 1.0f) < 0.5f)
        {
            if (CurrentLane != 1 && SideClear(false))
            {
                TargetLane = CurrentLane - 1;
                return true;
            }
            else if (CurrentLane != IncrementalRoadMesh.Lanes && SideClear(true))
            {
                TargetLane = CurrentLane + 1;
                return true;
            }
            else
                return false;

        }
        else
        {
            if (CurrentLane != IncrementalRoadMesh.Lanes && SideClear(true))
            {
                TargetLane = CurrentLane + 1;
                return true;
            }
            else if (CurrentLane != 1 && SideClear(false))
            {
                TargetLane = CurrentLane - 1;
                return true;
            }
            else
                return false;
        }
    }

    /// <summary>
    /// Return coordinates of this traffic vehicle in the tracker's eyes.
    /// </summary>
    /// <returns>Coordinates from bike eyes to this vehicle, X being right-left and Y being forward.</returns>
    public Vector2 TrackerCoords()
    {
        Vector3 myCoords = Player.Bike.transform.InverseTransformPoint(transform.position);
        return new Vector2(myCoords.x, myCoords.z);
    }

    /// <summary>
    /// Whether this vehicle's side, either to the left or the right, is clear within vehicleSideCheckLength.
    /// </summary>
    /// <returns><c>true</c>, if side clear was queried, <c>false</c> otherwise.</returns>
    /// <param name="rightSide"><c>true</c> to check its right side, <c>false</c> for its left.</param>
    private bool SideClear(bool rightSide = false)
    {
        // May name lane 0 or Lanes + 1, but the callers only check toward an edge when the vehicle
        // is not already in it.
        int checkingLane = rightSide ? CurrentLane + 1 : CurrentLane - 1;
        float center = follower.DistanceOnPath + transform.localPosition.z;
        return TrafficHandler.ClosestActiveVehicle(follower.gameObject, checkingLane, center - vehicleSideCheckLength, center + vehicleSideCheckLength, false) == null;
    }
    
    /// <summary>
    /// Should be called when projectiles hit this vehicle.
    /// </summary>
    public void GotHit(HitData hitData)
    {
        if (hitData.hitParticles != null)
            Instantiate(hitData.hitParticles, hitData.hitLocation,
                        Quaternion.LookRotation(hitData.hitDirection), transform);

        // Only the first hit chooses a swerve: the vehicle heads to the edge on the side it is
        // already on. Later hits keep the same target.
        if (!PullingOver)
        {
            if (transform.localPosition.x < 0)
            {
                vehicleAnim.SetTrigger("SwerveLeft");
                TargetLane = 1;
            }
            else
            {
                vehicleAnim.SetTrigger("SwerveRight");
                TargetLane = IncrementalRoadMesh.Lanes;
            }
        }

        PullingOver = true;
    }
}
