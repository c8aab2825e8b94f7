/*
 * Deals sword damage to hitable colliders inside its trigger, scaled by swing speed and blade
 * angle, and also draws a smear trail, plays arc slash animations and turns absorbed enemy
 * projectiles into sidearm ammo. The trigger callbacks keep beingHit up to date. Each frame,
 * Update measures how far the sweet spot moved relative to the bike, then runs
 * CalculateBladeSmear, which sets angularDamageRatio before CalculateSwingDPS reads it. On a
 * damage tick, only the Hitable taking the most damage has its onHit invoked. Arc detection
 * records a start point while the blade moves fast and fires an animation when it slows down.
 */
using FMODUnity;
using System.Collections.Generic;
using UnityEngine;

public class PlayerSword : MonoBehaviour
{
    //Sword
    public float minDamageperSecond = 15;
    public float maxDamageperSecond = 100;
    public float maxDamageperSecondSpeed = 10;

    /// <summary>
    /// Exponent on the speed fraction: with the defaults, at speed 5 the fraction is 0.5^3 = 0.125,
    /// so DPS is 85 * 0.125 + 15 ≈ 25.6.
    /// </summary>
    public float dpsRamp = 3;

    public float damageInterval = 0.25f;
    /// <summary>
    /// Softens multipliers above 1: a multiplier of 4 becomes 4^0.75 ≈ 2.83.
    /// </summary>
    public float weakPointExponent = 0.75f;

    [Range(0, 90), Tooltip("Outside of this angle, sword attacks are less effective.")]
    public float slashAngle = 10;
    [Range(0, 1), Tooltip("Fraction of damage when swing is perpendicular to blade. Rises as gets closer to an edge.")]
    public float flatSideDamageRedux = 0.05f;

    public float weakSlashThreshold = 3;
    public float strongSlashThreshold = 8;

    [Tooltip("How fast blade must be going to create an arc.")]
    public float arcSwingSpeed = 7;
    [Tooltip("How far blade must go at speed to create arc.")]
    public float arcSwingLength = 0.5f;
    [Tooltip("Minimum time between arc projectiles.")]
    public float arcCooldown = 0.01f;
    [Range(0, 1), Tooltip("Tolerance for how far off blade plane the swing can be and still make an arc.")]
    public float bladeAngleTolerance = 0.1f;

    /// <summary>
    /// Stored relative to the bike so that bike movement does not count as swing speed.
    /// </summary>
    private Vector3 prevSweetSpotLocation = Vector3.zero;
    /// <summary>
    /// Written by CalculateBladeSmear and read by CalculateSwingDPS in the same frame.
    /// </summary>
    private float angularDamageRatio = 1;

    /// <summary>
    /// Vector3.zero means no arc is being tracked.
    /// </summary>
    private Vector3 arcStartPosition = Vector3.zero;
    private Vector3 arcStartDirection = Vector3.zero;

    [Header("Sword Energy and Absorb Variables")]
    public int energyPerSwing = 10;

    [Tooltip("How damaging a projectile can be absorbed.")]
    public float maxAbsorbDamage = 9;

    public float damageToEnergyRatio = 2;


    //Visual Effects
    const float EXTEND_DURATION = .75f;
    const float SWING_REACH = 1.3f;

    const string EXTEND_SLASH_NAME = "swordslash_wide";
    const string NORMAL_SLASH_NAME = "arcslash";

    public Sidearm sidearm;

    public Transform sweetSpot;

    public AudioSource soundSource;
    public AudioClip humClip;

    [Header("Hit Effects")]
    public Transform stabPrefab;
    public Transform weakSlashPrefab;
    public Transform strongSlashPrefab;

    [Header("Slash Effect Variables")]
    public GameObject arcSlashObject;

    [Header("Smear Effect Variables")]
    public float maxSmearLength = 20;
    [Range(0, 1)]
    public float maxSmearLerp = 0.5f;

    public float minSmearStartSpeed = 2;
    public float minSmearStopSpeed = 0.5f;

    public Transform smearObject;
    public Transform trailObject;

    //Damage and additional effects
    Collider ourCollider;

    /// <summary>
    /// Keyed by the first persistent listener's method name plus its target's instance ID, so
    /// colliders that route to the same handler share one entry; cleared at the start of each tick.
    /// </summary>
    Dictionary<string, float> alreadyDamaged = new Dictionary<string, float>();

    List<Collider> beingHit = new List<Collider>();

    float damagePerTick;
    float nextDamageTick;

    float swingSpeed;

    Transform usedSlashPrefab;

    Vector3 swingDir;

    private void OnEnable()
    {
        soundSource.clip = humClip;
        soundSource.loop = true;
        soundSource.Play();
        // Unsubscribed in OnDisable, so blocked projectiles only give energy while the sword is
        // enabled.
        ProjectileDestroyArea.projectileBlocked += GetEnergy;
    }

    private void OnDisable()
    {
        soundSource.clip = null;
        soundSource.loop = false;
        soundSource.Stop();
        beingHit.Clear();
        ProjectileDestroyArea.projectileBlocked -= GetEnergy;
    }

    void Awake()
    {
        ourCollider = GetComponent<Collider>();

        arcAnim = arcSlashObject.GetComponent<Animator>();

        // Seeds the previous position so the first frame's swingDir is not measured from the
        // origin.
        prevSweetSpotLocation = sweetSpot.position - Player.Bike.transform.position;
    }

    float nextArc;

    Animator arcAnim;
    // Update is called once per frame
    void Update()
    {

        if (!ourCollider.enabled)
        {
            beingHit.Clear();
        }
        // Displacement since last frame in bike-relative space.
        swingDir = sweetSpot.position - Player.Bike.transform.position - prevSweetSpotLocation;
        // For example, 0.1 units moved in a 0.02 s frame gives a speed of 5.
        swingSpeed = swingDir.magnitude / Time.deltaTime; //speed

        // Must run before the damage tick so angularDamageRatio reflects this frame's blade angle.
        CalculateBladeSmear();

        if (Time.time >= nextDamageTick)
        {
            // With the default 0.25 s interval, a full 100 DPS gives 25 damage per tick.
            damagePerTick = CalculateSwingDPS() * damageInterval;
            alreadyDamaged.Clear();

            List<Collider> removals = new List<Collider>();

            Hitable mostDamaged = null;
            Hitable lastHit = null;
            float hitDamage = 0;
            float mostDamage = 0;

            bool isWeakpointHit = false;

            Vector3 hitPoint = Vector3.zero;

            //You can swing your sword through multiple objects at a time, so have to figure out which one you're hitting the hardest.
            foreach (Collider col in beingHit)
            {
                // Dead colliders are only queued here, because removing items from beingHit inside
                // its own foreach would throw.
                if (col == null || !col.enabled)
                {
                    removals.Add(col);
                    continue;
                }

                lastHit = col.gameObject.GetComponent<Hitable>();

                if (lastHit != null && lastHit.onHit != null)
                {
                    string callKeyString = lastHit.onHit.GetPersistentMethodName(0);
                    Object target = lastHit.onHit.GetPersistentTarget(0);

                    callKeyString += target.GetInstanceID().ToString();

                    float damageAlready = DamageAlreadyTaken(callKeyString);

                    // Returns the larger of this collider's damage and the damage already recorded
                    // under the same key.
                    hitDamage = RegisterHit(col, lastHit, damageAlready);


                    if (lastHit.isWeakpoint) isWeakpointHit = true;

                    // A strict comparison, so on a tie the earlier collider stays the target.
                    if (hitDamage > mostDamage)
                    {
                        mostDamaged = lastHit;
                        mostDamage = hitDamage;
                        hitPoint = col.ClosestPoint(sweetSpot.position);

                        if (alreadyDamaged.ContainsKey(callKeyString))
                        {
                            alreadyDamaged[callKeyString] = hitDamage;
                        }
                        else
                        {
                            alreadyDamaged.Add(callKeyString, hitDamage);
                        }
                    }

                    // The timer restarts only when a Hitable with onHit was processed; otherwise
                    // the tick check runs again on the next frame.
                    nextDamageTick = Time.time + damageInterval;
                }

            }

            if (mostDamaged != null)
            {
                // Perpendicular to both the blade's forward axis and the swing direction.
                Vector3 normDir = Vector3.Cross(sweetSpot.forward, swingDir.normalized);
                HitData hitData = new HitData(mostDamage, hitPoint, sweetSpot.forward, gameObject, usedSlashPrefab, Vector3.up, normDir);
                hitData.alwaysSticky = true;
                hitData.swordHit = true;
                hitData.weakpointHit = isWeakpointHit;

                mostDamaged.onHit.Invoke(hitData);
            }

            //Had to do this in a different foreach to avoid lingering hitables
            foreach (Collider rem in removals)
            {
                beingHit.Remove(rem);
            }

        }

        // During the cooldown, tracking is reset in the else branch, so a new arc cannot start
        // until the cooldown ends.
        if (Time.time >= nextArc)
        {
            Vector3 swordPosRelative = sweetSpot.position - Player.Bike.transform.position;

            if (swingSpeed >= arcSwingSpeed)
            {
                // Only the first fast frame sets the start, so the arc spans the whole fast
                // stretch.
                if (arcStartPosition == Vector3.zero)
                {
                    arcStartPosition = swordPosRelative;
                    arcStartDirection = sweetSpot.forward;
                }
            }
            else
            {
                if (arcStartPosition != Vector3.zero)
                {
                    // Only checked once the blade has slowed below arcSwingSpeed, which ends the
                    // fast stretch.
                    if ((swordPosRelative - arcStartPosition).magnitude >= arcSwingLength)
                    {
                        Vector3 arcDir = (swordPosRelative - arcStartPosition).normalized;
                        // The movement must be nearly perpendicular to the blade's right axis. A
                        // tolerance of 0.1 allows about 84° or more from that axis.
                        if (Mathf.Abs(Vector3.Dot(arcDir, sweetSpot.right)) <= bladeAngleTolerance)
                        {
                            Vector3 effectDir = (arcStartDirection + sweetSpot.forward).normalized;
                            Vector3 perpDir = Vector3.Cross(effectDir, arcDir);

                            // Midpoint of the arc, pulled back along the averaged facing by
                            // SWING_REACH, then turned back into world space by adding the bike
                            // position.
                            arcSlashObject.transform.position = (swordPosRelative + arcStartPosition) / 2 - effectDir * SWING_REACH + Player.Bike.transform.position;
                            arcSlashObject.transform.rotation = Quaternion.LookRotation(effectDir, perpDir);

                            // The extended slash spends energyPerSwing ammo; without enough ammo,
                            // the plain arc plays for free.
                            if(sidearm.CurrentAmmo >= energyPerSwing)
                            {
                                arcAnim.SetTrigger("ExtendedSlash");
                                sidearm.CurrentAmmo -= energyPerSwing;
                            }
                            else
                            {
                                arcAnim.SetTrigger("ArcSlash");
                            }

                            nextArc = Time.time + arcCooldown;
                        }
                    }
                }

                // Cleared after every slow frame, whether or not an arc fired.
                arcStartPosition = Vector3.zero;
            }

        }
        else
        {
            arcStartPosition = Vector3.zero;
        }

        prevSweetSpotLocation = sweetSpot.position - Player.Bike.transform.position;
    }

    private void OnTriggerEnter(Collider other)
    {
        Hitable hitable = other.gameObject.GetComponent<Hitable>();
        // Accepts only colliders that have a Hitable with onHit, with no duplicates.
        if (hitable != null && hitable.onHit != null && !beingHit.Contains(other))
        {
            beingHit.Add(other);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (beingHit.Contains(other))
        {
            beingHit.Remove(other);
        }
    }

    private float DamageAlreadyTaken(string expectedKey)
    {
        float val;
        if (alreadyDamaged.TryGetValue(expectedKey, out val))
        {
            return val;
        }
        return 0;
    }

    private float RegisterHit(Collider hit, Hitable hitable, float damageAlready)
    {
        // RoadChunk-tagged objects and missing handlers fall through and keep the already-recorded
        // damage.
        if (hitable != null && hitable.onHit != null && hitable.gameObject.tag != "RoadChunk")
        {
            float newHitDamage = damagePerTick;
            // Multipliers above 1 go through the exponent; those at or below 1 apply linearly, so
            // 0.5 halves the damage.
            if (hitable.sidearmDamageMultiplier > 1)
            {
                newHitDamage *= Mathf.Pow(hitable.sidearmDamageMultiplier, weakPointExponent);
            }
            else
            {
                newHitDamage *= hitable.sidearmDamageMultiplier;
            }

            if (newHitDamage > damageAlready)
            {
                return newHitDamage;
            }
        }
        return damageAlready;
    }

    private float CalculateSwingDPS()
    {
        // Also pushes the raw speed into the sidearm animator every time DPS is computed.
        sidearm.SidearmAnim.SetFloat("SwingSpeed", swingSpeed);

        float dps = minDamageperSecond;
        if (swingSpeed >= maxDamageperSecondSpeed)
        {
            dps = maxDamageperSecond;
        }
        else
        {
            float frac = Mathf.Pow(swingSpeed / maxDamageperSecondSpeed, dpsRamp);
            dps = (maxDamageperSecond - minDamageperSecond) * frac + minDamageperSecond;
        }

        // With the defaults, speed 8 or more uses the strong prefab, 3 or more the weak one, and
        // anything slower the stab prefab.
        if (swingSpeed >= strongSlashThreshold)
        {
            usedSlashPrefab = strongSlashPrefab;
        }
        else if (swingSpeed >= weakSlashThreshold)
        {
            usedSlashPrefab = weakSlashPrefab;
        }
        else
        {
            usedSlashPrefab = stabPrefab;
        }

        return dps * angularDamageRatio;
    }

    private void CalculateBladeSmear()
    {
        float effectLength = 0;

        //If it's not active, doesn't have to go as fast to start. But if active, needs to stay going faster or it will shut off.
        if (trailObject.localScale.y <= 0)
        {
            // Length grows linearly with speed and can exceed maxSmearLength above
            // maxDamageperSecondSpeed: speed 15 gives 20 * 15 / 10 = 30.
            effectLength = swingSpeed >= minSmearStartSpeed ? maxSmearLength * (swingSpeed) / maxDamageperSecondSpeed : 0;
        }
        else
        {
            effectLength = swingSpeed >= minSmearStopSpeed ? maxSmearLength * (swingSpeed) / maxDamageperSecondSpeed : 0;
        }

        // The shorter the smear, the more the normal leans toward the swing direction, up to
        // maxSmearLerp when the length is zero.
        Vector3 desiredNormal = Vector3.Lerp(smearObject.forward, swingDir.normalized, (1 - (effectLength / maxSmearLength)) * maxSmearLerp);
        desiredNormal = Vector3.ProjectOnPlane(desiredNormal, smearObject.up);

        float angleBetween = Mathf.Abs(Vector3.Angle(desiredNormal, sweetSpot.up));
        if (Mathf.Abs(Vector3.Angle(swingDir.normalized, smearObject.forward)) > slashAngle)
        {
            //To stop showing smear if swing angle is too far off angle of travel
            effectLength = 0;
        }

        // Within slashAngle of the blade edge in either direction, the hit counts as a full edge
        // hit.
        if (angleBetween <= slashAngle || angleBetween >= 180 - slashAngle)
        {
            angularDamageRatio = 1;
        }
        else
        {
            effectLength = 0;
            // With slashAngle 10 and reduction 0.05, an angle of 90° gives 0.05, 50° gives 40 *
            // 0.95 / 80 + 0.05 = 0.525, and 10° gives 1.
            angularDamageRatio = Mathf.Abs(90 - angleBetween) * (1 - flatSideDamageRedux) / (90 - slashAngle) + flatSideDamageRedux;
        }

        smearObject.rotation = Quaternion.LookRotation(desiredNormal, smearObject.up);
        // A Y scale of 0 hides the trail and makes the next frame use the higher start threshold.
        trailObject.localScale = new Vector3(trailObject.localScale.x, effectLength, trailObject.localScale.z);
    }

    private void GetEnergy(Projectile projectile)
    {
        // Only enemy projectiles at or below maxAbsorbDamage give energy: damage 4.7 with ratio 2
        // gives floor(9.4) = 9 ammo.
        if (projectile != null && !projectile.playerFired && projectile.damage <= maxAbsorbDamage)
        {
            sidearm.CurrentAmmo += Mathf.FloorToInt(projectile.damage * damageToEnergyRatio);
        }
    }
}
