/*
 * Base movement for an enemy that rides the Follower on its parent. Update recomputes per-frame
 * offsets from the player along the path, across the road and in height, plus raw vectors, which
 * subclasses and other components read. FixedUpdate can snap grounded enemies onto the road
 * surface with a downward raycast. Initialize is idempotent and is called from both OnEnable and
 * Start, because Unity runs OnEnable first; the lateral force is scaled there once.
 */
using System.Collections;
using UnityEngine;

public class EnemyMovement : MonoBehaviour
{
    [Tooltip("The maximum speed (m/s) this enemy can achieve.")]
    public float maxSpeed = 80f;
    [Tooltip("The slowest speed (m/s) this enemy can achieve.")]
    public float minSpeed = 25f;
    [Tooltip("Speed the drone can move laterally.")]
    public float lateralForce = 2f;
    [Tooltip("The pattern name of this movement mode. The spawner will decide which is active.")]
    public string patternName;
    [Tooltip("True if the enemy rigidbody should not deviate from road level.")]
    public bool isGrounded;
    [Tooltip("True if colliding with this enemy should be treated like a traffic collision.")]
    public bool trafficStyleCollisions;

    public const float CENTRAL_PASSING_DEADZONE = 3f;

    const float Z_OFFSET_TOLERANCE = 0.5f;

    /// <summary>
    /// The mask selects layer 13 only.
    /// </summary>
    protected LayerMask roadLayer = 1 << 13;
    /// <summary>
    /// A single-slot buffer is reused every physics step, so the raycast allocates nothing and
    /// stores at most one hit.
    /// </summary>
    protected RaycastHit[] roadHit = new RaycastHit[1];
    protected Rigidbody rb;
    protected Follower follower;
    protected Vector3 followerToEnemy;
    protected float rightDistance;
    protected float heightDiff;
    protected bool playerInDeadzone;
    protected float roadOrientation;
    protected bool initialized;
    protected float normalizedLateralForce;

    public float forwardDistance { get; set; }
    public bool PlacementFinished { get; protected set; }
    public float RoadCenterDistance { get; set; }
    public bool BeingAimedAt { get; set; }
    public Vector3 PlayerToEnemy { get; set; }

    /// <summary>
    /// The speed is read from and written to the follower, so Initialize must have run before this
    /// is used.
    /// </summary>
    public float CurrentSpeed
    {
        get
        {
            return follower.speed;
        }
        set
        {
            follower.speed = value;
        }
    }

    protected virtual void OnEnable()
    {
        Initialize();
    }

    protected virtual void Start()
    {
        Initialize();
        rightDistance = RoadCenterDistance - Player.RoadCenterDistance;
        forwardDistance = follower.DistanceOnPath - Player.DistanceOnPath;
    }

    protected virtual void Initialize()
    {
        if (!initialized)
        {
            rb = GetComponent<Rigidbody>();
            // The enemy has to be a child of an object that carries a Follower.
            follower = transform.parent.GetComponent<Follower>();
            initialized = true;
            // The force is divided by the square of the unscaled fixed step. With a 0.02 s step, a
            // lateralForce of 2 becomes 2 / 0.0004 = 5000. Because the step is unscaled, slow
            // motion does not change this value.
            normalizedLateralForce = lateralForce / (Time.fixedUnscaledDeltaTime * Time.fixedUnscaledDeltaTime);
        }
    }

    protected virtual void Update()
    {
        PlayerToEnemy = transform.position - Player.Bike.transform.position;
        followerToEnemy = transform.position - follower.transform.position;
        heightDiff = transform.position.y - Player.Bike.transform.position.y;
        forwardDistance = 0f;
        rightDistance = 0f;
        // The dot product with the unit direction gives +1 when the enemy is fully right of the
        // follower, -1 when fully left, and 0 when directly ahead or behind.
        roadOrientation = Vector3.Dot(follower.transform.right, followerToEnemy.normalized);
        // The local x relative to the follower parent serves as the lateral distance from the road
        // centre.
        RoadCenterDistance = transform.localPosition.x;
        rightDistance = RoadCenterDistance - Player.RoadCenterDistance;
        forwardDistance = follower.DistanceOnPath - Player.DistanceOnPath;
    }

    protected virtual void FixedUpdate()
    {
        // Raycast down. If hit collider is road, set position to road Y
        if (isGrounded &&
            Physics.RaycastNonAlloc(transform.position + transform.up * 15f, -transform.up, roadHit, 60f, roadLayer, QueryTriggerInteraction.Ignore) > 0 &&
            roadHit[0].collider.gameObject.tag.Contains("RoadChunk"))
        {
            rb.MovePosition(roadHit[0].point);
        }
    }

    public void SetLocalPosition(Vector3 pos)
    {
        // The enemy is first dropped to local y -10. One frame later it is placed at the parent's
        // world position plus pos, without applying the parent's rotation, and PlacementFinished
        // becomes true.
        transform.localPosition = new Vector3(transform.localPosition.x, -10f, transform.localPosition.z);
        StartCoroutine(DelayedLocalSet(pos));
    }

    /// <summary>
    /// Returns a forward-oriented vector for use with AddForce.
    /// </summary>
    protected Vector3 CalculateLateralForce(float rightMultiplier, float upMultiplier = 0f)
    {
        Vector3 force = Vector3.zero;

        force = follower.transform.right * normalizedLateralForce * rightMultiplier;
        force += follower.transform.up * normalizedLateralForce * upMultiplier;
        // This also pulls the enemy back toward the follower along the path. Drifting more than
        // 0.5 ahead or behind adds a force twice the base size in the opposite direction; within
        // ±0.5 there is no correction.
        if (transform.localPosition.z > Z_OFFSET_TOLERANCE)
        {
            force -= follower.transform.forward * normalizedLateralForce * 2f;
        }
        else if (transform.localPosition.z < -Z_OFFSET_TOLERANCE)
        {
            force += follower.transform.forward * normalizedLateralForce * 2f;
        }

        return force;
    }

    

    public void Nudge()
    {
        // The push points toward the follower and uses the followerToEnemy vector cached by the
        // last Update.
        rb.AddForce(-followerToEnemy.normalized * normalizedLateralForce);
    }

    /// <summary>
    /// This is the follower's velocity along the path; FireAtWill passes it to Fire as
    /// movementVelocity.
    /// </summary>
    public Vector3 MovementForce { get { return follower.transform.forward * follower.speed; } }

    IEnumerator DelayedLocalSet(Vector3 pos)
    {
        yield return null;
        transform.position = transform.parent.position + pos;
        PlacementFinished = true;
    }
}
