/*
 * Trigger volume that pushes enemy rigidbodies while they stay inside it. Awake picks a reference
 * mass, converts repelForce to the same squared-fixed-step scale that EnemyMovement uses, and
 * looks up movers on this object's parents. Each OnTriggerStay keeps only rigidbodies tagged
 * "Enemy" (with flyersOnly, also only names containing "aerial" or "Poly"). It then picks a
 * direction according to repelMethod and applies a force scaled by the target's mass relative to
 * the reference.
 */
using UnityEngine;

public class EnemyRepelZone : MonoBehaviour
{
    [Tooltip("True if this should affect only flyer drones. False for all enemies.")]
    public bool flyersOnly;
    public float repelForce = 0.04f;
    public RepelMethod repelMethod;

    const float STANDARD_ENEMY_MASS = 100f;
    const float FLYER_ENEMY_MASS = 5f;

    /// <summary>
    /// This default is always replaced in Awake.
    /// </summary>
    float baseMass = 5f;

    FlyerDroneMovement flyMover;
    TrafficMovement trafficMover;
    EnemyMovement enemyMover;
    FlyerDroneMovement otherFlyer;

    void Awake()
    {
        baseMass = flyersOnly ? FLYER_ENEMY_MASS : STANDARD_ENEMY_MASS;
        // The conversion runs once; with a 0.02 s step, the default 0.04 becomes 100.
        repelForce /= Time.fixedUnscaledDeltaTime * Time.fixedUnscaledDeltaTime;
        trafficMover = gameObject.GetComponentInParent<TrafficMovement>();
        flyMover = gameObject.GetComponentInParent<FlyerDroneMovement>();
        enemyMover = gameObject.GetComponentInParent<EnemyMovement>();
    }

    void OnTriggerStay(Collider other)
    {
        // Unity delivers trigger callbacks even to disabled behaviours, so this guard skips them.
        if (!enabled || !gameObject.activeInHierarchy)
        {
            return;
        }

        if (other.attachedRigidbody != null &&
            other.attachedRigidbody.tag == "Enemy")
        {
            if (!flyersOnly || other.attachedRigidbody.name.Contains("aerial") || other.attachedRigidbody.name.Contains("Poly"))
            {
                // The radial push away from the zone centre is the default, and AwayOneWay keeps
                // it as well.
                Vector3 pushVector = (other.attachedRigidbody.transform.position - transform.position).normalized;
                Vector3 pushForce = pushVector;
                if (repelMethod == RepelMethod.RepellerDown)
                {
                    pushForce = -transform.up;
                }
                else if (repelMethod == RepelMethod.RepellerY)
                {
                    // For RepellerY, the push follows the zone's up axis toward whichever side of
                    // the zone the other body is on.
                    if (Vector3.Dot(transform.up, pushVector) > 0f)
                    {
                        pushForce = transform.up;
                    }
                    else
                    {
                        pushForce = -transform.up;
                    }
                }
                else if (repelMethod == RepelMethod.AwayOneWay)
                {
                    otherFlyer = other.attachedRigidbody.gameObject.GetComponent<FlyerDroneMovement>();
                    if (flyMover != null && otherFlyer != null)
                    {
                        // With AwayOneWay, only the flyer with the lower or equal ChainPosition
                        // pushes. For example, if this flyer is at 3 and the other at 2, it
                        // returns without applying any force.
                        if (flyMover.ChainPosition > otherFlyer.ChainPosition)
                        {
                            return;
                        }
                    }
                }
                else if (repelMethod == RepelMethod.TowardsRoadCenter)
                {
                    if (trafficMover != null)
                    {
                        // For TowardsRoadCenter, the side is decided by this zone's own mover,
                        // checked in the order traffic, flyer, generic. If none of these movers
                        // exists, the radial push is kept.
                        if (trafficMover.LaneOffset > 0f)
                        {
                            pushForce = -trafficMover.transform.right;
                        }
                        else
                        {
                            pushForce = trafficMover.transform.right;
                        }
                    }
                    else if (flyMover != null)
                    {
                        if (flyMover.RoadCenterDistance > 0f)
                        {
                            pushForce = -flyMover.transform.right;
                        }
                        else
                        {
                            pushForce = flyMover.transform.right;
                        }
                    }
                    else if (enemyMover != null)
                    {
                        if (enemyMover.RoadCenterDistance > 0f)
                        {
                            pushForce = -enemyMover.transform.right;
                        }
                        else
                        {
                            pushForce = enemyMover.transform.right;
                        }
                    }
                }
                // Scaling by mass / baseMass makes the acceleration the same for any mass. For
                // example, a 100-mass enemy against the flyer base of 5 gets 20 times the force.
                other.attachedRigidbody.AddForce(pushForce * repelForce * (other.attachedRigidbody.mass / baseMass));
            }
        }
    }
}
