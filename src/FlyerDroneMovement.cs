/*
 * Moves one flyer in a chain toward the target its FlyerMovementControl assigns. Each frame it
 * asks the controller whether a new target is due. In follow-the-leader mode it advances along a
 * linked list of targets shared with the other units, appending a link when it reaches the end;
 * otherwise it overwrites the shared point in place. Forward position is steered through the
 * follower's target speed, and sideways and vertical position through sign-only forces. Each of
 * these is offset by chainOffset times the unit's ChainPosition.
 */
using UnityEngine;

public class FlyerDroneMovement : EnemyMovement
{
    public BasicDroneBehavior Behavior { get; set; }

    private FlyerMovementControl moveController;
    /// <summary>
    /// Setting the controller copies its force and divides it by the squared unscaled fixed step;
    /// movementForce 10 with a step of 0.02 gives 10/0.0004 = 25000.
    /// </summary>
    public FlyerMovementControl MoveController
    {
        get { return moveController; }
        set
        {
            moveController = value;
            lateralForce = moveController.movementForce;
            normalizedLateralForce = lateralForce / (Time.fixedUnscaledDeltaTime * Time.fixedUnscaledDeltaTime);
        }
    }

    public int ChainPosition { get; set; }

    [HideInInspector] public FlyerMoveTarget target;

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void Start()
    {
        base.Start();
        // Behavior comes from this same object; FlyerMovementControl reaches it through here when
        // the pattern changes.
        Behavior = GetComponent<BasicDroneBehavior>();
    }

    protected override void Initialize()
    {
        base.Initialize();
    }

    protected override void Update()
    {
        base.Update();
        // Skipped until a target has been assigned.
        if (target != null && MoveController.NeedsNextMoveTarget(this))
        {
            if (MoveController.followTheLeader)
            {
                if (target.nextTarget == null)
                {
                    // The first unit to reach the end of the list appends the next point; later
                    // units step onto that existing link, so all of them trace the same path.
                    target.nextTarget = new FlyerMoveTarget(MoveController.DetermineNextTargetPoint(this));
                }
                target = target.nextTarget;
            }
            else
            {
                // The spawner hands one target object to every unit, so this overwrite moves the
                // point for all units that share it.
                target.relativeTargetPoint = MoveController.DetermineNextTargetPoint(this);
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
        // get speed towards target, chain position will keep them from overlapping
        float speedTarget = MoveController.GetSpeedTarget(forwardDistance
            + (MoveController.chainOffset.z * ChainPosition)
            - target.relativeTargetPoint.z);

        if (speedTarget > maxSpeed) speedTarget = maxSpeed;
        else if (speedTarget < minSpeed) speedTarget = minSpeed;
        return speedTarget;
    }

    private Vector3 GetLateralForceDirection()
    {
        // chain offset will keep them from overlapping
        float xMod = target.relativeTargetPoint.x - transform.localPosition.x + (MoveController.chainOffset.x * ChainPosition);
        float yMod = target.relativeTargetPoint.y - transform.localPosition.y + (MoveController.chainOffset.y * ChainPosition);
        // Only the signs reach CalculateLateralForce, so the push does not scale with the size of
        // the offset.
        return CalculateLateralForce(xMod > 0 ? 1 : -1, yMod > 0 ? 1 : -1);
    }
}
