/*
 * Steers a drone between random side and height points while keeping pace with the player. Update
 * declares arrival when the drone is within one unit sideways and vertically. A coroutine then
 * waits nearingWaitTime, picks a new point on the other side and raises onReachedTarget, while
 * closingIn blocks repeats. Speed is the player's plus or minus relativeSpeedDiff, depending on
 * whether the drone is ahead, clamped to its limits. FixedUpdate pushes it toward the point's x
 * and y with sign-only forces. Target z is always zero.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

public class FlyerMovementApproach : EnemyMovement
{
    [Header("AI Variables")]
    // these help us figure out random new movement points
    [Tooltip("Lowest above the road the drone will get.")]
    public float minHeight = 15f;
    [Tooltip("Highest above the road the drone will get.")]
    public float maxHeight = 20f;
    [Tooltip("The furthest towards the center of the road the drone will target.")]
    public float minSideToSide = 12f;
    [Tooltip("The most the drone will drift side to side of the road.")]
    public float maxSideToSide = 15f;

    [Tooltip("How long the drone waits to switch direction once getting near its current one.")]
    public float nearingWaitTime = 1f;
    [Tooltip("How much different the drone's target speed is relative to the player. A higher number approaches faster.")]
    public float relativeSpeedDiff = 2f;
    private const float NEW_MOVE_TARGET_DIST = 1f; // how close till they find a new target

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

        // relativeMoveTarget starts at zero, so the first pick takes the else branch and gets a
        // negative x.
        SetNewMoveTarget();
    }

    protected override void Update()
    {
        base.Update();

        if (!closingIn)
        {
            float xDifference = Mathf.Abs(relativeMoveTarget.x - transform.localPosition.x);
            float yDifference = Mathf.Abs(relativeMoveTarget.y - transform.localPosition.y);
            // Only x and y decide arrival; forward position is left to the speed rule.
            if (xDifference <= NEW_MOVE_TARGET_DIST && yDifference <= NEW_MOVE_TARGET_DIST)
            {
                closingIn = true;
                // closingIn stays true until the new point is set, so each arrival starts only one
                // coroutine.
                StartCoroutine(NearDestination());
            }
        }

        follower.TargetSpeed = GetSpeedTarget();
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        rb.AddForce(GetLateralForceDirection());
    }

    private float GetSpeedTarget()
    {
        float speedTarget = Player.Follower.speed;

        // how much difference to player it needs to cancel out
        speedTarget = speedTarget + (forwardDistance > 0f ? -relativeSpeedDiff : relativeSpeedDiff);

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
            // With the defaults, x falls in 12–15 and height in 15–20.
            relativeMoveTarget = new Vector3(Random.Range(minSideToSide, maxSideToSide),
                Random.Range(minHeight, maxHeight), 0f);
        }
        else
        {
            relativeMoveTarget = new Vector3(Random.Range(-minSideToSide, -maxSideToSide),
                Random.Range(minHeight, maxHeight), 0f);
        }

        // Clearing closingIn lets Update detect the next arrival.
        closingIn = false;
    }

    private IEnumerator NearDestination()
    {
        yield return new WaitForSeconds(nearingWaitTime);
        SetNewMoveTarget();
        // Listeners are invoked after the new point is already in place.
        onReachedTarget.Invoke();
    }
}
