/*
 * Moves a drone toward a randomly chosen point relative to the player and picks a new one after
 * each arrival. Update checks whether the drone is within one unit of the target on all three
 * axes. If so, it starts a coroutine that waits nearingWaitTime, picks a fresh target and raises
 * onReachedTarget; closingIn prevents repeated coroutines in the meantime. Forward position is
 * steered through the follower's target speed, while sideways and vertical position come from
 * forces added in FixedUpdate. Each new target flips the sign of x, so the drone swaps sides of
 * the road on every pick.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

public class BasicDroneMovement : EnemyMovement
{
    [Header("AI Variables")]
    // these help us figure out random new movement points
    [Tooltip("Lowest above the road the drone will get.")]
    public float minHeight = 5f;
    [Tooltip("Highest above the road the drone will get.")]
    public float maxHeight = 20f;
    [Tooltip("The furthest towards the center of the road the drone will target.")]
    public float minSideToSide = 6f;
    [Tooltip("The most the drone will drift side to side of the road.")]
    public float maxSideToSide = 8f;
    [Tooltip("Minimum distance it will stay out in front of the player.")]
    public float minOutFront = 8f; 
    [Tooltip("Maximum distance it will stay out in front of the player.")]
    public float maxOutFront = 20f;
    [Tooltip("How long the drone waits to switch direction once getting near its current one.")]
    public float nearingWaitTime = 1f;
    /// <summary>
    /// Tolerance applied separately to each axis.
    /// </summary>
    private const float NEW_MOVE_TARGET_DIST = 1f; // how close till they find a new target

    /// <summary>
    /// x is the sideways position, y the height, and z the wanted lead ahead of the player, which
    /// is compared with forwardDistance.
    /// </summary>
    public Vector3 relativeMoveTarget { get; set; }
    public UnityEvent onReachedTarget;
    private bool closingIn;

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void Initialize()
    {
        base.Initialize();

        // relativeMoveTarget starts at zero, so the x < 0 test fails and the first target lands on
        // the negative side.
        SetNewMoveTarget();
    }

    protected override void Update()
    {
        base.Update();

        if (!closingIn)
        {
            float xDifference = Mathf.Abs(relativeMoveTarget.x - transform.localPosition.x);
            float yDifference = Mathf.Abs(relativeMoveTarget.y - transform.localPosition.y);
            // All three must hold; for example forwardDistance 12, target z 12.6, and x and y each
            // off by 0.8 counts as arrival.
            if (Mathf.Abs(forwardDistance - relativeMoveTarget.z) <= NEW_MOVE_TARGET_DIST && xDifference <= NEW_MOVE_TARGET_DIST && yDifference <= NEW_MOVE_TARGET_DIST)
            {
                closingIn = true;
                // closingIn stays true until SetNewMoveTarget runs, so each arrival starts only
                // one coroutine.
                StartCoroutine(NearDestination());
            }
        }

        // The speed target is refreshed every frame, including during the wait before a new target
        // is picked.
        follower.TargetSpeed = GetSpeedTarget();
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        // CalculateLateralForce receives only the sign of each offset, so the push does not grow
        // with distance from the target.
        Vector3 lateralForce = GetLateralForceDirection();

        rb.AddForce(lateralForce);
    }

    private float GetSpeedTarget()
    {
        float speedTarget = follower.speed;

        // how much difference to player it needs to cancel out
        float forwardDifference = forwardDistance - relativeMoveTarget.z;
        // Two units of speed per unit of lead error: a drone 15 ahead of a target lead of 10 aims
        // for the player's speed minus 10.
        speedTarget = Player.Follower.speed - (forwardDifference * 2f);

        // Clamped to the speed limits inherited from EnemyMovement.
        if (speedTarget > maxSpeed) speedTarget = maxSpeed;
        else if (speedTarget < minSpeed) speedTarget = minSpeed;
        return speedTarget;
    }

    private Vector3 GetLateralForceDirection()
    {
        float xMod = relativeMoveTarget.x - transform.localPosition.x;
        float yMod = relativeMoveTarget.y - transform.localPosition.y;
        // An offset of exactly zero maps to -1.
        return CalculateLateralForce(xMod > 0 ? 1 : -1, yMod > 0 ? 1 : -1);
    }

    private void SetNewMoveTarget()
    {
        // we want it to stay on one side so it doesn't get entangled with other other drones
        if (relativeMoveTarget.x < 0)
        {
            // Positive side; with the defaults, x falls in 6–8, height in 5–20 and lead in 8–20.
            relativeMoveTarget = new Vector3(Random.Range(minSideToSide, maxSideToSide),
                Random.Range(minHeight, maxHeight), Random.Range(minOutFront, maxOutFront));
        }
        else
        {
            // Mirror of the branch above, on the negative side of the road.
            relativeMoveTarget = new Vector3(Random.Range(-minSideToSide, -maxSideToSide),
                Random.Range(minHeight, maxHeight), Random.Range(minOutFront, maxOutFront));
        }

        // Clearing closingIn lets Update detect the next arrival.
        closingIn = false;
    }

    private IEnumerator NearDestination()
    {
        yield return new WaitForSeconds(nearingWaitTime);
        SetNewMoveTarget();
        // Listeners are invoked after the new target is already in place.
        onReachedTarget.Invoke();
    }
}
