/*
 * Steers a ground quad along the road relative to the player. Update picks the follower's target
 * speed from the animation controller's move mode. FixedUpdate adds a sideways force whose
 * direction comes from the lean this class asks the controller to hold. The distances to the
 * player and to the road center (forwardDistance, rightDistance, RoadCenterDistance) come from the
 * EnemyMovement base and feed both decisions. Once placement finishes, a perch is spawned a single
 * time, and the side of the road it was placed on later bounds the push back toward the road while
 * leaping. animController is looked up in Start, and both update methods read it.
 */
using UnityEngine;
using PathCreation;
using PathCreation.Examples;

public class BasicQuadMovement : EnemyMovement {
    private QuadAnimationController animController;

    /// <summary>
    /// Setting this to true also aims the lean: a positive rightDistance gives -1, and zero or
    /// negative gives 1. While it is true, GetLateralForceDirection skips its own lean choice, but
    /// the edge override still applies.
    /// </summary>
    public bool Strafing {
        get {
            return isStrafing;
        } set {
            isStrafing = value;
            if (isStrafing) {
                animController.TargetLean = rightDistance > 0f ? -1 : 1;
            }
        }
    }
    private QuadPerch perch;
    /// <summary>
    /// Guards the spawn in Update so each quad gets at most one perch.
    /// </summary>
    private bool perchPlaced;
    /// <summary>
    /// True when RoadCenterDistance was positive at perch time; it picks which clamp the leaping
    /// force uses.
    /// </summary>
    private bool perchedRightSide;

    public Transform perchObject;
    private bool isStrafing;

    [Header("AI Variables")]
    [Tooltip("Maximum absolute value forwardDistance can have to indicate alongsidedness.")]
    public float maxAlongsidedness = 4f;
    [Tooltip("Minimum absolute value rightDistance can have to indicate we are clear of the player.")]
    public float sideClearance = 4f;
    [Tooltip("How far to lead the player for the purpose of determining alongsidedness.")]
    public float aheadOffset = 2.5f;
    [Tooltip("How far ahead of the player the quad tries to stay.")]
    public float leadDistance = 20f;
    [Tooltip("The closest the quad will get to the player without side clearance.")]
    public float tailgateDistance = 8f;
    [Tooltip("A higher value will cause the quad to ease into matching player speed more gradually.")]
    public float nearTargetEasing = 15f;
    [Tooltip("How far away from directly in front the quad tries to avoid.")]
    public float lateralAvoidMin = 7f;
    [Tooltip("How far towards directly in fron the quad tries to stay.")]
    public float lateralAvoidMax = 10f;
    public float stumbleLateralSpeed = 0.5f;
    public float edgeAvoidDistance = 2f;

    protected override void OnEnable() {
        base.OnEnable();
    }

    protected override void Start() {
        base.Start();
        animController = GetComponentInChildren<QuadAnimationController>();
    }

    protected override void Update () {
        base.Update();
        if (PlacementFinished && !perchPlaced && perchObject != null) {
            perch = GameObject.Instantiate(perchObject, transform.position, Quaternion.identity).GetComponent<QuadPerch>();
            perch.Initialize(transform);
            // Captured once, at the moment of placement, so later drift does not change which side
            // counts as the perch side.
            perchedRightSide = RoadCenterDistance > 0f;
            perchPlaced = true;
        }
        // Sniper mode zeroes speed directly, so the quad stops at once instead of easing toward a
        // target; leaping always chases maxSpeed.
        if (animController.CurrentMoveMode == QuadMoveMode.Sniper) {
            follower.speed = 0f;
        } else if (animController.CurrentMoveMode == QuadMoveMode.Leaping) {
            follower.TargetSpeed = maxSpeed;
        } else {
            follower.TargetSpeed = GetSpeedTarget();
        }
        // Outside sniper mode, dropping below local y -10 fires the instagib event, if that
        // component and event exist.
        if (animController.CurrentMoveMode != QuadMoveMode.Sniper && transform.localPosition.y < -10f) {
            GetComponent<OnInstaGib>()?.onInstaGib?.Invoke();
        }
    }

    protected override void FixedUpdate() {
        // isGrounded must be set before base.FixedUpdate, which reads it; sniper and leaping count
        // as airborne.
        if (animController.CurrentMoveMode == QuadMoveMode.Sniper || animController.CurrentMoveMode == QuadMoveMode.Leaping) {
            isGrounded = false;
        } else {
            isGrounded = true;
        }
        base.FixedUpdate();
        // No lateral force is added while the body is kinematic.
        if (rb.isKinematic == false) {
            rb.AddForce(GetLateralForceDirection());
        }
    }
    /// <summary>
    /// Calls into the perch spawned in Update, so it needs that spawn to have happened.
    /// </summary>
    public void LeftPerch() {
        perch.QuadDetached();
    }

    /// <summary>
    /// Branches are checked in order. Example with leadDistance 20 and nearTargetEasing 15:
    /// forwardDistance 35 gives player speed minus 1. forwardDistance -5 with no side clearance
    /// gives player speed minus 5. forwardDistance -23 with tailgateDistance 8 gives player speed
    /// minus (-15/15), i.e. plus 1. The result is then clamped to [minSpeed, maxSpeed].
    /// </summary>
    private float GetSpeedTarget() {
        float speedTarget = follower.speed;
        bool hasSideClearance = Mathf.Abs(rightDistance) >= sideClearance;
        // A stagger overrides every distance rule with player speed plus 10, which is still
        // subject to the clamp below.
        if (animController.Staggered) {
            speedTarget = Player.Follower.speed + 10f;
        } else if (forwardDistance > leadDistance) { //Too Far Ahead
            speedTarget = Player.Follower.speed - (forwardDistance - leadDistance) / nearTargetEasing;
        } else if (forwardDistance > 0 || hasSideClearance) { //In Front
            speedTarget = maxSpeed;
        } else if (forwardDistance > -tailgateDistance) { //Near
            speedTarget = Player.Follower.speed + forwardDistance;
        } else { //Too Close
            speedTarget = Player.Follower.speed - (forwardDistance + tailgateDistance) / nearTargetEasing;
        }

        if (speedTarget > maxSpeed) { //Too Fast
            speedTarget = maxSpeed;
        } else if (speedTarget < minSpeed) { //Too Slow
            speedTarget = minSpeed;
        }

        return speedTarget;
    }

    /// <summary>
    /// Sets the controller's TargetLean, which it clamps to [-2, 2], and turns it into a force
    /// through CalculateLateralForce. The edge check at the end overrides every mode, including
    /// sniper and stagger.
    /// </summary>
    private Vector3 GetLateralForceDirection() {
        if (animController.CurrentMoveMode == QuadMoveMode.Sniper) {
            animController.TargetLean = 0f;
        } else if (animController.CurrentMoveMode == QuadMoveMode.Leaping) {
            animController.TargetLean = 0f;
            // While leaping, the push back toward the road is one-sided. When perched on the
            // right, RoadCenterDistance 3 gives -1 and -0.5 gives 0, so there is no push once the
            // quad is past the center.
            if (perchedRightSide) {
                return CalculateLateralForce(Mathf.Clamp(-RoadCenterDistance, -1f, 0f), 0f);
            } else {
                return CalculateLateralForce(Mathf.Clamp(-RoadCenterDistance, 0f, 1f), 0f);
            }
        } else if (animController.CurrentMoveMode == QuadMoveMode.StaggerRight) {
            animController.TargetLean = stumbleLateralSpeed;
        } else if (animController.CurrentMoveMode == QuadMoveMode.StaggerLeft) {
            animController.TargetLean = -stumbleLateralSpeed;
        } else if (!Strafing) {
            
            // With aheadOffset 2.5 and maxAlongsidedness 4, any forwardDistance from -1.5 to 6.5
            // counts as alongside, and the lean becomes 0.
            if (Mathf.Abs(forwardDistance - aheadOffset) > maxAlongsidedness) { //Not Alongside
                if (forwardDistance > 0f) {
                    // While ahead, the quad keeps |rightDistance| between lateralAvoidMin and
                    // lateralAvoidMax, moving away when too close and back when too far.
                    if (Mathf.Abs(rightDistance) < lateralAvoidMin) { //Too Close to the Right
                        animController.TargetLean = rightDistance > 0f ? 1f : -1f;
                    } else if (Mathf.Abs(rightDistance) > lateralAvoidMax) { //Too Far to the Right
                        animController.TargetLean = rightDistance > 0f ? -1f : 1f;
                    } else { //Just Right
                        animController.TargetLean = 0f;
                    }
                } else if (Mathf.Abs(rightDistance) >= sideClearance) { //Wide Enough
                    animController.TargetLean = 0f;
                } else {  // Near center
                    // When behind and near the center, it leans toward the side of the road away
                    // from the player. If the player is centered, an existing nonzero lean is
                    // kept, and only a lean of 0 is replaced by a random side.
                    if (Mathf.Abs(Player.RoadCenterDistance) > CENTRAL_PASSING_DEADZONE) { //Not in center of road
                        if (Player.RoadCenterDistance < 0f) { //Lean Right
                            animController.TargetLean = 1f;
                        } else { //Lean Left
                            animController.TargetLean = -1f;
                        }
                    } else if (animController.TargetLean == 0f) { //Pick at Random
                        if (Random.Range(-1f, 1f) < 0f) { //Lean Left
                            animController.TargetLean = -1f;
                        } else { //Lean Right
                            animController.TargetLean = 1f;
                        }
                    }
                }
            } else { //We're Alongside
                animController.TargetLean = 0f;
            }
        }
        // Within edgeAvoidDistance of the road edge, the lean is forced back inward, whatever was
        // chosen above.
        if (RoadCenterDistance > Player.MaxSideDistance - edgeAvoidDistance) {
            animController.TargetLean = -1f;
        } else if (RoadCenterDistance < -(Player.MaxSideDistance - edgeAvoidDistance)) {
            animController.TargetLean = 1f;
        }
        return CalculateLateralForce(animController.TargetLean, 0);
    }
}
