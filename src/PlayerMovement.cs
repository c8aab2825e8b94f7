/*
 * Moves the bike sideways and feeds throttle to the follower object it rides with. FixedUpdate
 * applies a lateral step from GetTurnAdjustment and then snaps the bike onto the road below. The
 * step starts from stick input, is overridden by timed recenter, decenter or hold requests made
 * through Recenter, Decenter and HoldPosition, then by the blocker flags, and is finally clamped
 * to Player.MaxSideDistance. Update measures the signed distance from the follower, sends it a
 * braking-aware throttle and eases bike and camera lean toward a target built from the follower's
 * rotation and the last lateral step.
 */
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    // Variables for controlling player movement to determine later if player can give input to move forward and backward and side to side
    [Tooltip("Percent by which the player can increase or decrease the speed.")]
    [Range(0f, 1f)]
    public float forwardMovementControl = 0.6f;

    [Range(0f, 1f)]
    [Tooltip("How much braking control you have if you hold onto the brake.")]
    public float sustainedBrakingControl = 0.25f;

    [Tooltip("How long before the maximum brake forwardMovementControl lasts before changing to the sustainedBrakingControl.")]
    public float instantBrakeDuration = 1f;

    /// <summary>
    /// Bit mask for layer 13 alone; the downward ray in FixedUpdate tests only that layer and keeps
    /// a single hit.
    /// </summary>
    LayerMask roadLayer = 1 << 13;
    RaycastHit[] roadHit = new RaycastHit[1];

    // Variables for visual representation of the player's movement.
    [Tooltip("Furthest the bike will lean.")]
    public float maximumLean = 45f;

    [Tooltip("Leaning will not start until at least this angle.")]
    public float minLeanThreshold = 1.5f;

    [Tooltip("How quickly you lean.")]
    public float leanSpeed = 2.5f;

    [Tooltip("Amount by which lateral stick movement will lean the camera per unity velocity.")]
    public float cameraLateralLeanIntensity;

    [Tooltip("Maximum lateral force that will be applied to the player, normalized for time step.")]
    public float lateralForce = 3f;

    [Tooltip("Maximum lateral force that will be applied to the player after firing main gun.")]
    public float slowLateralForce = 1.5f;

    [Tooltip("Amount by which lateral movement will lean the bike per unity velocity.")]
    public float lateralLeanIntensity = 3f;
    const float FORWARD_ADJUST_THRESHOLD = 0.1f;
    const float VERTICAL_ADJUST_THRESHOLD = 0.09f;

    /// <summary>
    /// recenterUntil and holdPositionUntil are Time.time deadlines; each constraint is active while
    /// its deadline is in the future.
    /// </summary>
    private float recenterUntil;
    private bool decenter;
    private float holdPositionUntil;
    private float brakeDuration;
    
    private Vector3 lateralStep;
    private Vector3 followerToPlayer;
    private float playerRoadOrientation;
    private int constraintPriority;

    /// <summary>
    /// Full distance from the follower, signed by side: positive on the follower's right, negative
    /// on its left.
    /// </summary>
    public float RoadCenterDistance 
    { 
        get; 
        set; 
    }
    public bool MovementConstrained
    {
        get
        {
            return recenterUntil > Time.time || holdPositionUntil > Time.time;
        }
    }
    /// <summary>
    /// Reads 0 once no recenter or hold is active, so any positive priority can take over; the
    /// stored value is only hidden, not cleared.
    /// </summary>
    public int MovementConstraintPriority
    {
        get
        {
            if (MovementConstrained)
            {
                return constraintPriority;
            }
            return 0;
        }
        set
        {
            constraintPriority = value;
        }
    }
    public bool CenterBlock 
    { 
        get; 
        set; 
    }
    public bool RightSideBlocked 
    { 
        get; 
        set; 
    }
    public bool LeftSideBlocked 
    { 
        get; 
        set; 
    }

    private void Update()
    {
        followerToPlayer = transform.position - Player.Follower.transform.position;
        playerRoadOrientation = Vector3.Dot(Player.Follower.transform.right, followerToPlayer.normalized);
        RoadCenterDistance = followerToPlayer.magnitude;
        if (playerRoadOrientation < 0)
        {
            RoadCenterDistance = -RoadCenterDistance;
        }

        Player.Follower.playerSpeedAdjustment = GetThrottleAdjustment();

        // While slow motion is stopped, neither bike nor camera lean is updated.
        if (Slomo.State != SlowMotionState.Stop)
        {
            Vector3 localVelocity = transform.InverseTransformDirection(lateralStep);
            // Lean target is the follower's rotation minus the sideways step times
            // lateralLeanIntensity, clamped to ±maximumLean, e.g. rotation 0 and a step of 4 to
            // the right at intensity 3 gives -12 degrees.
            float bikeLean = Player.Follower.Rotation - localVelocity.x * lateralLeanIntensity;
            if (bikeLean > maximumLean)
            {
                bikeLean = maximumLean;
            }
            else if (bikeLean < -maximumLean)
            {
                bikeLean = -maximumLean;
            }
            float leanZ = Mathf.Lerp(Player.BikeAnim.GetFloat("BikeLean"), bikeLean, Time.deltaTime * leanSpeed);
            Player.BikeAnim.SetFloat("BikeLean", leanZ);
            // Camera lean is the bike lean scaled by the ratio of the two intensities, so
            // lateralLeanIntensity must not be zero.
            float cameraLean = bikeLean * (cameraLateralLeanIntensity / lateralLeanIntensity);
            cameraLean = Mathf.LerpAngle(Player.Head.parent.localEulerAngles.z, cameraLean, Time.deltaTime * leanSpeed);
            Player.Head.parent.localEulerAngles = new Vector3(Player.Head.parent.localEulerAngles.x, Player.Head.parent.localEulerAngles.y, cameraLean); 
        }
    }

    private void FixedUpdate()
    {

        lateralStep = GetTurnAdjustment();

        // lateralStep is per second, so it is scaled by the fixed step here.
        transform.position += lateralStep  * Time.fixedDeltaTime;

        // Casts down from 3 units above over 15 units; with no road hit the position keeps only
        // the lateral move.
        if (Physics.RaycastNonAlloc(transform.position + transform.up * 3f, -transform.up, roadHit, 15f, roadLayer, QueryTriggerInteraction.Ignore) > 0)
        {
            transform.position = roadHit[0].point;
        }
    }

    public void Recenter(float until)
    {
        decenter = false;
        recenterUntil = until;
    }

    public void Decenter(float until)
    {
        decenter = true;
        // Beyond the outer lane centres decentering is refused and the bike recenters instead,
        // e.g. 4 lanes of width 3 give a limit of 4.5.
        float roadOffset = (IncrementalRoadMesh.Lanes - 1) * IncrementalRoadMesh.LaneWidth / 2f;
        if (Mathf.Abs(RoadCenterDistance) > roadOffset)
        {
            decenter = false;
        }
        recenterUntil = until;
    }

    public void HoldPosition(float until)
    {
        holdPositionUntil = until;
    }

    /// <summary>
    /// Forward throttle and the first instantBrakeDuration of braking use forwardMovementControl;
    /// the next equal span blends toward sustainedBrakingControl, then holds it. With 0.6, 0.25 and
    /// 1 second, braking for 1.5 s gives 0.425. Any non-negative throttle resets the brake timer.
    /// </summary>
    private float GetThrottleAdjustment()
    {
        float handlebarPull = forwardMovementControl;
        if (Handlegun.Throttle >= 0)
        {
            brakeDuration = 0f;
            handlebarPull = forwardMovementControl;
        }
        else
        {
            if (brakeDuration < instantBrakeDuration)
            {
                handlebarPull = forwardMovementControl;
            }
            else if (brakeDuration < instantBrakeDuration * 2f)
            {
                handlebarPull = Mathf.Lerp(forwardMovementControl, sustainedBrakingControl, (brakeDuration - instantBrakeDuration) / instantBrakeDuration);
            }
            else
            {
                handlebarPull = sustainedBrakingControl;
            }
            brakeDuration += Time.deltaTime;
        }
        return Handlegun.Throttle * handlebarPull;
    }

    private Vector3 GetTurnAdjustment()
    {

        // Lateral force drops while the main gun slowdown runs; a Spartan with slow-motion energy
        // at or below 20 gets 5 extra.
        float forceToApply = (Time.time > MainGun.firingSlowdownUntil) ? lateralForce : slowLateralForce;
        if (DataManager.saveData.bikeType == BikeType.Spartan && Slomo.SlomoEnergy <= 20f)
        {
            forceToApply += 5f;
        }
        float lateralStepMagnitude = Handlegun.TurnStrength * forceToApply;
        // A recenter or decenter replaces the stick with full lateralForce toward or away from
        // local x = 0, leaving the stick value at exactly 0; a hold zeroes movement only when no
        // recenter is running.
        if (Time.time < recenterUntil)
        {
            if (transform.localPosition.x > 0)
            {
                lateralStepMagnitude = lateralForce * ((decenter) ? 1f : -1f);
            }
            else if (transform.localPosition.x < 0)
            {
                lateralStepMagnitude = lateralForce * ((decenter) ? -1f : 1f);
            }
        }
        else if (Time.time < holdPositionUntil)
        {
            lateralStepMagnitude = 0f;
        }
        // The right flag is checked first. With the centre also blocked the bike is pushed the
        // other way at full force; otherwise only movement toward the blocked side is cancelled.
        if (RightSideBlocked)
        {
            if (CenterBlock)
            {
                lateralStepMagnitude = -lateralForce;
            }
            else if (lateralStepMagnitude > 0)
            {
                lateralStepMagnitude = 0f;
            }
        }
        else if (LeftSideBlocked)
        {
            if (CenterBlock)
            {
                lateralStepMagnitude = lateralForce;
            }
            else if (lateralStepMagnitude < 0)
            {
                lateralStepMagnitude = 0f;
            }
        }
        // Shrinks the step so it lands exactly on the side limit, e.g. limit 6, x 5.9, fixed step
        // 0.02: a magnitude of 10 would reach 6.1, so it becomes (6 - 5.9) / 0.02 = 5.
        if (transform.localPosition.x + lateralStepMagnitude * Time.fixedDeltaTime > Player.MaxSideDistance)
        {
            lateralStepMagnitude = (Player.MaxSideDistance - transform.localPosition.x) / Time.fixedDeltaTime;
        }
        else if (transform.localPosition.x + lateralStepMagnitude * Time.fixedDeltaTime < -Player.MaxSideDistance)
        {
            lateralStepMagnitude = (-Player.MaxSideDistance - transform.localPosition.x) / Time.fixedDeltaTime;
        }
        // Moves along the parent's right axis, the same axis whose local x the limits above are
        // measured on.
        return transform.parent.right * lateralStepMagnitude;
    }
}
