/*
 * Tracks the player's health and turns physics overlaps around the bike into damage, slowdowns and
 * sideways nudges. Each fixed step, FixedUpdate sweeps a capsule around the body (led by last
 * frame's movement), a sphere at the head, and two capsules offset to either side. CheckCollisions
 * sorts body and head overlaps into traffic, enemy or obstacle and passes one to an Impacted
 * method, while CheckForBlocker writes blocker flags onto Player.Mover. The Impacted methods deal
 * damage through DamagingHit, which clamps health via PlayerHP and plays a hit animation or runs
 * the death sequence, and steer through CalculateRecentering. Health powerups arrive through
 * PowerUp.gotHealthPowerUp while the component is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
/// <summary>
/// UnityEvent with one float argument, serializable so listeners can be wired in the Inspector;
/// damage events pass a negative amount.
/// </summary>
[System.Serializable]
public class DamagedEvent : UnityEvent<float> { }
public class PlayerCollision : MonoBehaviour
{
    // Variables for player health
    public float playerHealth = 100f;
    /// <summary>
    /// playerHealth serves as the health cap in PlayerHP and FullHeal, while startingHealth is only
    /// the value written in Start.
    /// </summary>
    public float startingHealth = 100f;
    /// <summary>
    /// Every write is clamped into 0..playerHealth, e.g. with a cap of 100, writing 130 stores 100
    /// and writing -4 stores 0.
    /// </summary>
    public float PlayerHP
    {
        get { return currentPlayerHealth; }
        private set
        {
            // In god mode any write, damage included, resets health to the cap.
            if (DataManager.saveData.godMode)
            {
                currentPlayerHealth = playerHealth;
            }
            else
            {
                if (value > playerHealth)
                {
                    currentPlayerHealth = playerHealth;
                }
                else if (value <= 0f)
                {
                    currentPlayerHealth = 0f;
                }
                else
                {
                    currentPlayerHealth = value;
                }
            }
        }
    }
    /// <summary>
    /// Amounts added by Heal for the matching PowerUpType.
    /// </summary>
    public float miniHealthHealing = 5f;
    public float smallHealthHealing = 15f;
    public float bigHealthHealing = 50f;


    // Variables for referencing damage animations
    public Animator damageAnimator;

    // Variables and objects for handling failure state
    public GameObject failStateObject;

    // Variable for collision detection
    public LayerMask collisionLayerCheck;

    [Header("Collision Detection Variables")]
    public float cylinderHeight = 3.5f;

    public float cylinderRadius = 0.5f;

    [Tooltip("Angle tolerance for when a collision is determined to be side to side or front end. Lower means higher tolerance for forward collision.")]
    [Range(0f, 1f)]
    public float forwardCollisionTolerance = .5f;

    /// <summary>
    /// Limit on the dot of the bike's right axis with the hit direction; beyond ±0.5 DamagingHit
    /// treats the hit as coming from the side.
    /// </summary>
    const float SIDE_THRESHOLD = 0.5f;
    /// <summary>
    /// Obstacles whose hitDamage is at least this count as direct hits, which selects the stronger
    /// slowdown in ConstrainSpeed.
    /// </summary>
    const float OBSTACLE_MASS_DAMAGE_THRESHOLD = 5f;
    /// <summary>
    /// Scales the push given to an obstacle: direction times bike speed times this.
    /// </summary>
    const float OBSTACLE_FORCE_CONSTANT = 5f;
    const float HEAD_RADIUS = 0.15f;
    const float SIDE_CHECK_DISTANCE = 1f;
    /// <summary>
    /// Spartan damage multiplier, e.g. 10 damage becomes 6.5.
    /// </summary>
    const float SPARTAN_DAMAGE_REDUX = 0.65f;

    /// <summary>
    /// Displacement over the last frame, not per second; FixedUpdate adds it to the capsule ends so
    /// the probe sits where the bike is heading.
    /// </summary>
    private Vector3 moveVelocity;

    private Vector3 lastPosition;

    /// <summary>
    /// Distance from the capsule's middle to each end-sphere centre, derived in Start.
    /// </summary>
    private float pointFromCenter;

    /// <summary>
    /// Reused by GetComponents so enemy lookups do not allocate a new list on every hit.
    /// </summary>
    private List<EnemyMovement> possibleEms = new List<EnemyMovement>();

    /// <summary>
    /// Shared result buffer for every overlap query; overlaps beyond six are not reported.
    /// </summary>
    private Collider[] hits = new Collider[6];

    private int hitCount;

    private EnemyMovement usedEm;

    private TrafficMovement usedTm;

    private Obstacle hitObstacle;

    private Vector3 point1, point2, rightOffset;

    private float currentPlayerHealth;

    [Tooltip("Effect created from the vehicle impacting something.")]
    public Transform vehicleImpactEffect;

    [Header("Collision Effects Variables")]
    public float collisionRecoilTime = 1f;

    [Tooltip("How much your speed is dampened by a collision.")]
    [Range(0f, 1f)]
    public float collisionSpeedRedux = 0.75f;

    [Tooltip("How much your speed is dampened by a glancing collision.")]
    public float glancingCollisionSpeedRedux = 0.85f;

    [Tooltip("Minimum length of time between collision damage events.")]
    public float minDamageInterval = 0.5f;

    public float headOnCollisionDamage = 10f;

    public float sideCollisionDamage = 5f;

    public float collisionBump = 2f;

    public float collisionMinSpeed = 30f;

    public float trafficStyleCollisionDamage = 5f;

    /// <summary>
    /// One cooldown deadline shared by obstacle, traffic and enemy damage, so overlapping contacts
    /// cannot stack damage faster than minDamageInterval.
    /// </summary>
    private float nextCollisionDamageAt;

    [Header("Damage Events")]
    public DamagedEvent tookDamageEvents;
    public DamagedEvent healedEvents;
    public UnityEvent deathEvents;

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps the static event from calling Heal on
    /// a disabled or destroyed component.
    /// </summary>
    private void OnEnable()
    {
        PowerUp.gotHealthPowerUp += Heal;
    }

    private void OnDisable()
    {
        PowerUp.gotHealthPowerUp -= Heal;
    }

    private void Start()
    {
        PlayerHP = startingHealth;
        if (playerHealth != startingHealth)
        {
            // Reports the gap between starting health and the cap, e.g. startingHealth 60 with a
            // cap of 100 invokes healedEvents with -40.
            healedEvents.Invoke(startingHealth - playerHealth);
        }
        // With height 3.5 and radius 0.5, (3.5 - 1) / 2 = 1.25; a height under twice the radius
        // would go negative, so it is clamped to 0, making the capsule a sphere.
        pointFromCenter = (cylinderHeight - 2f * cylinderRadius) / 2f;

        if (pointFromCenter < 0f)
        {
            pointFromCenter = 0;
        }
    }

    private enum BlockerSideCheck
    {
        left, right, center
    }

    /// <summary>
    /// Spartan bikes get the reduction only while MainGun.firingSlowdownUntil is in the past.
    /// Health then drops by damage times difficultyModifier, e.g. 10 damage at modifier 1.5 removes
    /// 15 and reports -15.
    /// </summary>
    public void DamagingHit(float damage, Vector3 hitDirection, bool trafficCollision = false)
    {
        if (DataManager.saveData.bikeType == BikeType.Spartan && MainGun.firingSlowdownUntil < Time.time)
        {
            damage *= SPARTAN_DAMAGE_REDUX;
        }
        PlayerHP -= damage * DataManager.saveData.difficultyModifier;
        tookDamageEvents?.Invoke(-damage * DataManager.saveData.difficultyModifier);
        // PlayerHP clamps at 0, so any hit that takes health to zero or below lands in the death
        // branch.
        if (PlayerHP > 0)
        {
            // Player gets knocked around.
            Player.BikeAnim.SetTrigger("Stagger");
            // Positive when the hit comes from the bike's right; a traffic collision ignores it
            // and always plays TrafficHit.
            float rightDot = Vector3.Dot(transform.right, hitDirection);
            if (trafficCollision)
            {
                // Player gets knocked directly forward.
                damageAnimator.SetTrigger("TrafficHit");
            }
            else if (rightDot > SIDE_THRESHOLD)
            {
                // Player is hit from the right, knocked left.
                damageAnimator.SetTrigger("GotHit_Right"); 
            }
            else if (rightDot < -SIDE_THRESHOLD)
            {
                // Player is hit from the left.
                damageAnimator.SetTrigger("GotHit_Left");
            }
            else
            {
                // Frontal hit, knocked backward.
                damageAnimator.SetTrigger("GotHit");
            }
        }
        else
        {
            // Player has died
            PlayerFollower.ResetTravelDistance();
            // Marks the run as having a death and saves before listeners react to deathEvents.
            DataManager.deathlessRun = false;
            DataManager.saveData.continueHadDied = true;
            DataManager.Save();
            deathEvents.Invoke();
        }
    }

    /// <summary>
    /// Spawns the hit particle facing along hitDirection, in world space when notParented is true,
    /// otherwise as a child of the player so it moves with the bike, then applies the damage.
    /// </summary>
    public void DamagingHit(float damage, Vector3 hitDirection, Vector3 impactPoint, Transform hitParticlePrefab, bool trafficCollision = false, bool notParented = false)
    {
        if (notParented)
        {
            Instantiate(hitParticlePrefab, impactPoint, Quaternion.LookRotation(hitDirection));
        }
        else
        {
            Instantiate(hitParticlePrefab, impactPoint, Quaternion.LookRotation(hitDirection), transform);
        }
        DamagingHit(damage, hitDirection, trafficCollision);
    }

    public void FullHeal()
    {
        PlayerHP = playerHealth;
    }

    /// <summary>
    /// Writes health directly instead of through PlayerHP, so it kills even in god mode and does
    /// not fire tookDamageEvents.
    /// </summary>
    public void InstaGib()
    {
        currentPlayerHealth = 0f;
        PlayerFollower.ResetTravelDistance();
        DataManager.deathlessRun = false;
        DataManager.saveData.continueHadDied = true;
        DataManager.Save();
        deathEvents.Invoke();
    }

    public void SetCondition(bool isOn)
    {
        damageAnimator.SetBool("ConditionOn", isOn);
    }

    /// <summary>
    /// Other PowerUpType values are ignored; healedEvents reports the full amount even when the cap
    /// clips the actual gain.
    /// </summary>
    private void Heal(PowerUpType healthType)
    {
        if (healthType == PowerUpType.SmallHealth)
        {
            PlayerHP += smallHealthHealing;
            healedEvents.Invoke(smallHealthHealing);
        }
        else if (healthType == PowerUpType.BigHealth)
        {
            PlayerHP += bigHealthHealing;
            healedEvents.Invoke(bigHealthHealing);
        }
        else if (healthType == PowerUpType.MiniHealth)
        {
            PlayerHP += miniHealthHealing;
            healedEvents.Invoke(miniHealthHealing);
        }
    }

    private void Update()
    {
        moveVelocity = transform.position - lastPosition;
        lastPosition = transform.position;
    }

    private void FixedUpdate()
    {
        // Capsule axis runs along the bike's forward direction, shifted by last frame's
        // displacement.
        point1 = transform.position + moveVelocity + transform.forward * pointFromCenter;
        point2 = transform.position + moveVelocity - transform.forward * pointFromCenter;
        rightOffset = transform.right * SIDE_CHECK_DISTANCE;
        // The main body capsule feeds both hit handling and the centre blocker flag; the flag is
        // cleared only in the else branch because CheckForBlocker runs only when something
        // overlaps.
        if ((hitCount = Physics.OverlapCapsuleNonAlloc(point1, point2, cylinderRadius, hits, collisionLayerCheck, QueryTriggerInteraction.Ignore)) > 0)
        {
            CheckCollisions();
            CheckForBlocker(BlockerSideCheck.center);
        }
        else
        {
            Player.Mover.CenterBlock = false;
        }
        // This query overwrites hits and hitCount, so the body results must be fully handled
        // before it runs; head contacts only cause collisions, never blocker flags.
        if ((hitCount = Physics.OverlapSphereNonAlloc(Player.Head.position, HEAD_RADIUS, hits, collisionLayerCheck, QueryTriggerInteraction.Ignore)) > 0)
        {
            CheckCollisions();
        }
        // The side capsules sit SIDE_CHECK_DISTANCE to either side and only set blocker flags,
        // clearing them when nothing overlaps.
        if ((hitCount = Physics.OverlapCapsuleNonAlloc(point1 + rightOffset, point2 + rightOffset, cylinderRadius, hits, collisionLayerCheck, QueryTriggerInteraction.Ignore)) > 0)
        {
            CheckForBlocker(BlockerSideCheck.right);
        }
        else
        {
            Player.Mover.RightSideBlocked = false;
        }
        if ((hitCount = Physics.OverlapCapsuleNonAlloc(point1 - rightOffset, point2 - rightOffset, cylinderRadius, hits, collisionLayerCheck, QueryTriggerInteraction.Ignore)) > 0)
        {
            CheckForBlocker(BlockerSideCheck.left);
        }
        else
        {
            Player.Mover.LeftSideBlocked = false;
        }
    }

    /// <summary>
    /// Scans the current hits for a tag containing "PlayerBlocker" as a substring and writes the
    /// result to the Mover flag for the probed side.
    /// </summary>
    private void CheckForBlocker(BlockerSideCheck side)
    {
        bool blockerInSide = false;
        for (int i = 0; i < hitCount; i++)
        {
            Collider hit = hits[i];
            if (hit != null)
            {
                if (hit.gameObject.tag.Contains("PlayerBlocker"))
                {
                    blockerInSide = true;
                    break;
                }
            }
        }
        if (side == BlockerSideCheck.center)
        {
            Player.Mover.CenterBlock = blockerInSide;
        }
        else if (side == BlockerSideCheck.right)
        {
            Player.Mover.RightSideBlocked = blockerInSide;
        }
        else
        {
            Player.Mover.LeftSideBlocked = blockerInSide;
        }
    }

    private void CheckCollisions()
    {
        // Starts at the bike's own speed and is lowered to a slower vehicle's speed below.
        float constrainToSpeed = Player.Follower.speed;
        usedEm = null;
        usedTm = null;
        hitObstacle = null;
        bool directHit = false;
        // Check if we hit anything. If we did, adjust our speed (slow down)
        for (int i = 0; i < hitCount; i++)
        {
            Collider hit = hits[i];
            if (hit != null)
            {
                if (hit.attachedRigidbody != null)
                {
                    // Fills the reused list with the EnemyMovement components on the rigidbody's
                    // object; the first enabled one becomes usedEm, but the outer loop keeps
                    // scanning, so a later overlap can replace it.
                    hit.attachedRigidbody.gameObject.GetComponents<EnemyMovement>(possibleEms);
                    if (possibleEms.Count > 0)
                    {
                        foreach (EnemyMovement em in possibleEms)
                        {
                            if (em.enabled)
                            {
                                usedEm = em;
                                break;
                            }
                        }
                    }
                    else if (hit.attachedRigidbody.gameObject.tag == "Obstacle")
                    {
                        // An obstacle or traffic vehicle ends the scan at once.
                        hitObstacle = hit.attachedRigidbody.gameObject.GetComponent<Obstacle>();
                        break;
                    }
                    else
                    {
                        usedTm = hit.attachedRigidbody.gameObject.GetComponent<TrafficMovement>();
                        if (usedTm != null)
                        {
                            break;
                        }
                    }
                }
            }
        }
        // Only one contact is handled per call: traffic first, then enemy, then obstacle.
        if (usedTm != null)
        {
            if (usedTm.CurrentSpeed < constrainToSpeed)
            {
                constrainToSpeed = usedTm.CurrentSpeed;
            }
            directHit = ImpactedTraffic(usedTm);
        }
        else if (usedEm != null)
        {
            if (usedEm.CurrentSpeed < constrainToSpeed)
            {
                constrainToSpeed = usedEm.CurrentSpeed;
            }
            directHit = ImpactedEnemy(usedEm);
        }
        else if (hitObstacle != null)
        {
            directHit = ImpactedObstacle(hitObstacle);
            // Obstacle target speed is current speed minus its hitDamage, e.g. 60 - 10 = 50.
            constrainToSpeed = Player.Follower.speed - hitObstacle.hitDamage;
        }
        // Runs even when no hit was traffic, enemy or obstacle; the target then equals current
        // speed and directHit is false, so the glancing slowdown applies.
        ConstrainSpeed(constrainToSpeed, directHit);
    }

    /// <summary>
    /// Pushes the obstacle away from the bike, e.g. at speed 40 with a unit direction the force
    /// magnitude is 40 * 5 = 200. Damage waits on the shared cooldown and plays the TrafficHit
    /// animation; swerving uses the obstacle's own priority.
    /// </summary>
    private bool ImpactedObstacle(Obstacle obstacle)
    {
        Vector3 direction = (obstacle.transform.position - transform.position).normalized;

        obstacle.GotHit(direction * Player.Follower.speed * OBSTACLE_FORCE_CONSTANT);

        if (obstacle.hitDamage > 0)
        {
            if (Time.time >= nextCollisionDamageAt)
            {
                nextCollisionDamageAt = Time.time + minDamageInterval;
                DamagingHit(obstacle.hitDamage, direction, true);
            }
        }

        if (obstacle.causesSwerving)
        {
            CalculateRecentering(Vector3.Dot(transform.right, direction), obstacle.swervePriority);
        }

        return obstacle.hitDamage >= OBSTACLE_MASS_DAMAGE_THRESHOLD;
    }

    /// <summary>
    /// forwardDot above forwardCollisionTolerance (0.5 means within 60 degrees ahead) is a rear-end
    /// hit that boosts the vehicle, e.g. bike 50, vehicle 30, bump 2 adds 40 so it moves at 70.
    /// Below the negative tolerance the vehicle hit the bike from behind; otherwise it is a side
    /// hit.
    /// </summary>
    private bool ImpactedTraffic(TrafficMovement tm)
    {
        bool directHit = false;

        Vector3 hitDirection = (tm.gameObject.transform.position - transform.position).normalized;
        float forwardDot = Vector3.Dot(transform.forward, hitDirection);
        float rightDot = Vector3.Dot(transform.right, hitDirection);
        float damage = 0f;

        if (forwardDot > forwardCollisionTolerance)
        {
            float powerDifferential = (Player.Follower.speed - tm.CurrentSpeed) * collisionBump;
            CalculateRecentering(rightDot, 2);
            tm.CurrentSpeed += powerDifferential;
            tm.vehicleAnim.SetTrigger("Shunt");
            damage = headOnCollisionDamage;
            directHit = true;
        }
        else if (forwardDot < -forwardCollisionTolerance)
        {
            CalculateRecentering(rightDot, 2);
            tm.vehicleAnim.SetTrigger("ShuntFront");
            damage = headOnCollisionDamage;
            directHit = true;
        }
        else
        {
            damage = sideCollisionDamage;
            if (forwardDot > 0f)
            {
                if (rightDot > 0f)
                {
                    tm.vehicleAnim.SetTrigger("SwerveLeft");
                }
                else
                {
                    tm.vehicleAnim.SetTrigger("SwerveRight");
                }
            }
            else
            {
                if (rightDot > 0)
                {
                    tm.vehicleAnim.SetTrigger("SwerveRight");
                }
                else
                {
                    tm.vehicleAnim.SetTrigger("SwerveLeft");
                }
            }
        }

        // Damage and the vehicle's own hit share the cooldown. The ray, up to three capsule
        // heights long, finds a contact point; without a hit, the vehicle's position and the
        // reversed direction stand in as point and normal.
        if (Time.time >= nextCollisionDamageAt)
        {
            nextCollisionDamageAt = Time.time + minDamageInterval;

            DamagingHit(damage, hitDirection, true);

            RaycastHit hit;
            if (Physics.Raycast(transform.position, hitDirection, out hit, cylinderHeight * 3f, collisionLayerCheck, QueryTriggerInteraction.Ignore))
            {
                tm.GotHit(new HitData(1f, hit.point, hit.normal, gameObject, vehicleImpactEffect));
            }
            else
            {
                tm.GotHit(new HitData(1f, tm.gameObject.transform.position, -hitDirection, gameObject, vehicleImpactEffect));
            }
        }
        return directHit;
    }

    /// <summary>
    /// Same front, rear and side split as traffic, but with steering priority 1, so a priority-2
    /// traffic steer already running is not overridden. A side contact freezes lateral movement for
    /// collisionRecoilTime.
    /// </summary>
    private bool ImpactedEnemy(EnemyMovement em)
    {
        bool directHit = false;

        Vector3 hitDirection = (em.gameObject.transform.position - transform.position).normalized;
        float forwardDot = Vector3.Dot(transform.forward, hitDirection);
        float rightDot = Vector3.Dot(transform.right, hitDirection);

        if (forwardDot > forwardCollisionTolerance)
        {
            float powerDifferential = (Player.Follower.speed - em.CurrentSpeed) * collisionBump;
            CalculateRecentering(rightDot, 1);
            em.CurrentSpeed += powerDifferential;
            directHit = true;
        }
        else if (forwardDot < -forwardCollisionTolerance)
        {
            CalculateRecentering(rightDot, 1);
            directHit = true;
        }
        else
        {
            Player.Mover.HoldPosition(Time.time + collisionRecoilTime);
        }
        // Only enemies flagged trafficStyleCollisions deal damage and advance the cooldown; for
        // the others the impact effect can spawn on every check.
        if (Time.time >= nextCollisionDamageAt)
        {
            if (em.trafficStyleCollisions)
            {
                nextCollisionDamageAt = Time.time + minDamageInterval;

                DamagingHit(trafficStyleCollisionDamage, hitDirection, em.trafficStyleCollisions);
            }
            RaycastHit hit;
            if (Physics.Raycast(transform.position, hitDirection, out hit, cylinderHeight * 3f, collisionLayerCheck, QueryTriggerInteraction.Ignore))
            {
                Instantiate(vehicleImpactEffect, hit.point, Quaternion.LookRotation(hit.normal), transform);
            }
        }

        return directHit;
    }

    /// <summary>
    /// Skipped while a constraint is already running. A direct hit removes 75% of the gap to
    /// collisionSpeed, e.g. 60 toward 40 gives 60 - 15 = 45 for the full recoil time. A glancing
    /// hit takes 85% of speed, 60 becomes 51, for half the time. Both are floored at
    /// collisionMinSpeed.
    /// </summary>
    public void ConstrainSpeed(float collisionSpeed, bool directHit)
    {
        if (!Player.Follower.SpeedConstrained)
        {
            if (directHit)
            {
                float constrainToSpeed = Player.Follower.speed - (Player.Follower.speed - collisionSpeed) * collisionSpeedRedux;
                if (constrainToSpeed < collisionMinSpeed)
                {
                    constrainToSpeed = collisionMinSpeed;
                }
                Player.Follower.ConstrainMaxSpeed(constrainToSpeed, Time.time + collisionRecoilTime);
            }
            else
            {
                float constrainToSpeed = Player.Follower.speed * glancingCollisionSpeedRedux;
                if (constrainToSpeed < collisionMinSpeed)
                {
                    constrainToSpeed = collisionMinSpeed;
                }
                Player.Follower.ConstrainMaxSpeed(constrainToSpeed, Time.time + collisionRecoilTime / 2f);
            }
        }
    }

    /// <summary>
    /// Takes over only when the new priority beats the active one (0 when no constraint is
    /// running). It picks whichever of Decenter or Recenter moves the bike away from the struck
    /// side: hit from the right while left of centre pushes further out, while right of centre
    /// pulls back toward the middle.
    /// </summary>
    private void CalculateRecentering(float rightDot, int priority)
    {
        if (Player.Mover.MovementConstraintPriority < priority)
        {
            bool redirect = false;

            Player.Mover.MovementConstraintPriority = priority;

            if (rightDot > 0)
            {
                redirect = Player.Mover.RoadCenterDistance < 0;
            }
            else
            {
                redirect = Player.Mover.RoadCenterDistance > 0;
            }

            if (redirect)
            {
                Player.Mover.Decenter(Time.time + collisionRecoilTime);
            }
            else
            {
                Player.Mover.Recenter(Time.time + collisionRecoilTime);
            }
        }
    }
}
