/*
 * Runs a hand-held gun with several fire modes: bursts of hitscan bullets, a pellet spread, a held
 * laser beam that drains ammo faster the longer the beam is, flak that bursts at or near what it
 * meets, and a charged projectile, plus a missile mode that hands the locked target to a missile
 * pod. Fire only starts timers and animator triggers. FireBullet, FireSpread and FireFlak are not
 * called within this class; each only sets a flag that FixedUpdate consumes to do the raycasts and
 * damage. Update resolves laser drain, charge-shot release, the ready light and the muzzle flash,
 * mostly against Time.unscaledTime divided by Slomo.FiringSpeed. The CurrentAmmo setter keeps the
 * counter text and the animator's IsEmpty in step. Reloads and swaps zero the ammo and wait for
 * FillAmmo to refill it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The attribute guarantees the AudioSource and Handlegun fetched in Initialize. The Animator,
/// SidearmAudio and HitscanLineRenderer fetched there are not covered by it; only lineRenderer is
/// null-checked before use.
/// </summary>
[RequireComponent(typeof(AudioSource), typeof(Handlegun))]
public class Sidearm : MonoBehaviour
{
    /// <summary>
    /// Seconds PlayCasingSound waits after a casing is emitted. WaitForSeconds runs on scaled time,
    /// so slow motion stretches this delay.
    /// </summary>
    private const float CASING_TRAVEL_TIME = 1;
    /// <summary>
    /// MaxAmmo while in sword mode; AttemptSwordDraw fills ammo to this value.
    /// </summary>
    public int maxSwordAmmo = 50;

	[Header("Base Fire Variables")]
	public int standardMaxAmmo = 50;
	[Tooltip("The time between shots when in the middle of a burst.")]
	public float duringBurstFireRate = 0.03f;
	[Tooltip("The time between bursts.")]
	public float betweenBurstFireRate = 0.06f;
    [Tooltip("The number of shots in a burst.")]
    public int burstCount = 3;
    public float damage = 1;
	/// <summary>
	/// Max distance both for the bullet raycast and for the aim sphere cast in FixedUpdate.
	/// </summary>
	public float effectiveRange = 200;

	[Header("Spread Fire Variables")]
	public int maxSpreadAmmo = 25;
	public float spreadRateOfFire = 0.2f;
	/// <summary>
	/// Pellet 0 flies straight ahead and the rest get random offsets. Each pellet deals its own
	/// damage, but the whole shot costs one ammo.
	/// </summary>
	public int spreadShotPelletCount = 10;
	public float spreadDamage = 1;
	[Tooltip("How exponentially less effective spread shots are against areas resistant to sidearm fire.")]
	public float spreadArmoredExponent = 2;
	public float spreadEffectiveRange = 50;
	/// <summary>
	/// Divided by 45 to scale the random unit-circle offset in SpreadFired.
	/// </summary>
	public float spreadMaxAngle = 1;
	public int tracerCount = 10;

	[Header("Laser Fire Variables")]
	public GameObject laserBeam;
	public AudioClip startLaserFireClip;
    public GameObject muzzleFlashLaser;
	public int maxLaserAmmo = 99;
	public float minLaserAmmoPerSec = 5;
	[Tooltip("Ammo per second at laser beam max range.")]
	public float maxLaserAmmoPerSec = 100;
	[Tooltip("Exponential increase rate. Higher value stays closer to min ammo/sec longer.")]
	public float laserDrainExponent = 2;
    /// <summary>
    /// Firing time gathered by Fire (unscaled delta times FiringSpeed) and not yet turned into ammo
    /// loss. Update subtracts one drain interval per ammo taken and resets it to 0 when the beam
    /// shuts off.
    /// </summary>
    private float laserFireTimeSinceAmmoLoss = 0;
    /// <summary>
    /// Unscaled time at which Update turns the beam off. Each Fire call pushes it 1 /
    /// minLaserAmmoPerSec ahead (0.2 s by default), so the beam stays on only while Fire keeps
    /// being called.
    /// </summary>
    private float laserOffAt = 0;

    [Header("Flak Fire Variables")]
	public Transform flakPrefab;
    public GameObject muzzleFlashFlak;
    public int maxFlakAmmo = 20;
	public float flakRateOfFire = 0.125f;
    public LayerMask flakTriggerMask;
    public float flakDamage = 1;
	/// <summary>
	/// On a full miss the flak is placed flakMissExplodeDist - flakArmingRange along the aim; the
	/// defaults give 95 units.
	/// </summary>
	public float flakMissExplodeDist = 100;
	public float flakEffectiveRange = 300;
	/// <summary>
	/// Radius of the fallback sphere cast, which starts flakArmingRange ahead of the fire point.
	/// </summary>
	public float flakArmingRadius = 2;
	[Tooltip("Inside this range flak is just a normal bullet. Prevents flak from triggering off the road/player.")]
	public float flakArmingRange = 5;
	/// <summary>
	/// Speed given to each spawned flak's Rigidbody along the aim direction.
	/// </summary>
	public float flakVelocityMod = 125;

	[Header("Hand Cannon Variables")]
	public int maxCannonAmmo = 6;
    public Transform chargeShotFirePoint;
	public Transform shotPrefab;
    public Animator chargeEffectAnim;
    public GameObject muzzleFlashCharge;
    [Tooltip("Damage dealt at no charge.")]
	public float chargeShotMinDamage = 5;
	[Tooltip("Damage dealt at full charge.")]
	public float chargeShotMaxDamage = 30;
	public float timeTilFullDamage = 1;
	[Tooltip("Exponential increase rate. Higher value stays closer to min damage longer.")]
	public float damageChargeRate = 6;
	public float chargedProjectileForce = 15;
	/// <summary>
	/// Update picks the charged or uncharged force by reading the projectile Animator's "Charged"
	/// bool at release.
	/// </summary>
	public float unchargedProjectileForce = 12;

	[Header("Missile Mode Variables")]
	public MissilePod missilePod;
	public GameObject missileIcon;
    public LockOnIndicator lockIndicator;
    public AudioSource seekingAudio;
    [Tooltip("Clip to play when attempting to fire a missile without a lock.")]
    public AudioClip notLockedClip;
	[Tooltip("How far from directly aiming you can be and still pick up a target.")]
	public float lockAimRadius = 0.5f;
    public bool InMissileMode { get; private set; }

	[Tooltip("Only includes things we want to aim at. Not necessarily everything that can be hit.")]
	public LayerMask aimLayerMask;
	/// <summary>
	/// Shared buffer for both the aim cast and the flak fallback cast, so each cast keeps at most
	/// 10 hits and drops the rest. FlakFired runs after the aim loop has finished reading it.
	/// </summary>
	private RaycastHit[] aimHits = new RaycastHit[10];
	/// <summary>
	/// Setting a non-null target also records it in the static LastAimTarget. Setting null leaves
	/// LastAimTarget on the previous target.
	/// </summary>
	private Hitable AimingAt
	{
		get
		{
			return aimedAt;
		}
		set
		{
			aimedAt = value;
			if (aimedAt != null)
			{
				LastAimTarget = aimedAt.transform;
			}
		}
	}

	/// <summary>
	/// Shown outside missile mode; EnterMissileMode and ExitMissileMode swap these with
	/// missileSights.
	/// </summary>
	public GameObject[] normalSights;
	public GameObject[] missileSights;

	[Header("Ammo Ejector Variables")]
	public float fullSpeedDuration = 0.1f;
	public float slowMotionDuration = 1f;

    public Handlegun Handlegun
    {
        get;
        private set;
    }
    public Animator SidearmAnim
    {
        get;
        private set;
    }

	//NOTE: These are protected so that the interpolating data can be set after we spawn it.
	public static Transform LastAimTarget { get; protected set; }

	private AudioSource source;
	private SidearmAudio sidearmAudio;
	private HitscanLineRenderer lineRenderer;
	private ParticleSystem ejector;
	private SoundFXRandomizer casingClipPlayer;
	/// <summary>
	/// Unscaled time until which Update keeps the muzzle flash shown.
	/// </summary>
	private float hideFlash;
	/// <summary>
	/// Lets Update call SetMuzzleFlashActive only when the flash state changes.
	/// </summary>
	private bool flashHidden;
	/// <summary>
	/// Makes the empty click play once per trigger pull; ReleaseTrigger and FillAmmo clear it.
	/// </summary>
	private bool playedClick;
	private bool fireLock;
	private bool initialized;
	private bool saberReload;
    /// <summary>
    /// Pending shot set by FireBullet, FireSpread or FireFlak. FixedUpdate consumes it only while
    /// the gun is held.
    /// </summary>
    private bool shotTaken;
    /// <summary>
    /// Records whether the gun had no power-up before the sword was drawn, so Reload returns it to
    /// None or to Player.SidearmPowerUp.
    /// </summary>
    private bool lastWasNormal = true;

    /// <summary>
    /// Scratch fields that each fire method overwrites on every shot.
    /// </summary>
    private RaycastHit hit;
	private Hitable hitable;
	private HitData hitData;

	private Beam laser;
    /// <summary>
    /// Non-null only while a hand-cannon shot is charging and attached to chargeShotFirePoint.
    /// </summary>
    private GameObject chargeShotProjectile;
    /// <summary>
    /// Fire sets this one frame ahead on every call. Once Fire stops, Update sees the time pass it
    /// and launches the shot.
    /// </summary>
    private float releaseShotAt;
    private float chargeDuration;

	private Hitable aimedAt;

    private PowerUpType currentPU = PowerUpType.None;
    public PowerUpType CurrentPowerUp
    {
		get
        {
			return currentPU;
        }
		// Initializes on demand so SidearmAnim exists even when the setter runs before Awake.
		private set
		{
			if (!initialized)
			{
				Initialize();
			}
            currentPU = value;
            SidearmAnim.SetBool("SwordMode", currentPU == PowerUpType.Sword);
		}
    }

	/// <summary>
	/// Written by PoweredUp from its playAudio argument.
	/// </summary>
	public bool PlayPowerupAudio
    {
		get;
		private set;
    }

	private int currentAmmo;
	public int CurrentAmmo
	{
		get
		{
			return currentAmmo;
		}
		// Only a drop from positive to zero or below clamps to 0, sets IsEmpty and may
		// auto-holster (autoReload on, not sword, other gun not held). A negative value while
		// already at 0 is ignored, so drain loops cannot go below 0. IsEmpty is never cleared
		// here; FillAmmo does that.
		set
		{
			if (value <= 0 && currentAmmo > 0)
			{
				SidearmAnim.SetBool("IsEmpty", true);
				currentAmmo = 0;
				if (DataManager.saveData.autoReload && CurrentPowerUp != PowerUpType.Sword && !Handlegun.PartnerBeingHeld)
				{
                    ReleaseTrigger();
                    Handlegun.defaultHolster.HolsterWeapon(!Handlegun.proximityInteract);
                }
			}
			else if (value >= 0)
			{
				currentAmmo = value;
			}

			// Pads the counter to two digits: 7 shows "07" and 12 shows "12". Values above 99 show
			// all their digits.
			if (currentAmmo > 9)
			{
				ammoCounter.text = currentAmmo.ToString();
			}
			else
			{
				ammoCounter.text = "0" + currentAmmo.ToString();
			}
		}
	}

	private int MaxAmmo
	{
		get
		{
			// Missile types and any other unlisted type fall back to standardMaxAmmo.
			switch (CurrentPowerUp)
			{
				case PowerUpType.SSpread: return maxSpreadAmmo;
				case PowerUpType.SLaser: return maxLaserAmmo;
				case PowerUpType.Flak: return maxFlakAmmo;
				case PowerUpType.Handcannon: return maxCannonAmmo;
				case PowerUpType.Sword: return maxSwordAmmo;
				default: return standardMaxAmmo;
			}
		}
	}

    public bool IsBusy
    {
        // Reload and PerformSwap set these animator bools; FillAmmo clears them.
        get
        {
            return SidearmAnim.GetBool("Reloading") || SidearmAnim.GetBool("Swapping");
        }
    }

	public Image readyLight;
	/// <summary>
	/// Unscaled time of the next allowed shot, read by CanFire. Bullet, spread and flak share it.
	/// </summary>
	private float nextFire;
	private int currentBurstCount;
	public Transform augmentContainer;
    public UnityEngine.AudioClip emptySound;
    public bool debugTracers;
    public Text ammoCounter;

    public Transform firePoint;
    public GameObject muzzleFlash;
    public LayerMask hitLayerMask;
    public GameObject ejectorObject;
    public GameObject muzzleFlashSpread;

    public ParticleSystem tracers;

    /// <summary>
    /// Paired with OnDisable, so a disabled sidearm ignores ammo pickups and slow-motion changes.
    /// </summary>
    private void OnEnable()
    {
        PowerUp.gotAmmoPowerUp += GotMissiles;
        Slomo.onStateChange += SlomoChange;
    }

    private void OnDisable()
    {
        PowerUp.gotAmmoPowerUp -= GotMissiles;
        Slomo.onStateChange -= SlomoChange;
    }

	private void Awake()
	{
		if (!initialized)
		{
			Initialize();
		}
    }

    /// <summary>
    /// Component references must be fetched before CurrentAmmo is assigned, because the setter
    /// writes ammoCounter. On the first run currentAmmo is 0, so the setter simply stores
    /// standardMaxAmmo.
    /// </summary>
    private void Initialize()
    {
        source = GetComponent<AudioSource>();
        SidearmAnim = GetComponent<Animator>();
        sidearmAudio = GetComponent<SidearmAudio>();
        lineRenderer = GetComponent<HitscanLineRenderer>();
        Handlegun = GetComponent<Handlegun>();
        CurrentAmmo = standardMaxAmmo; // Makes the animator ready to take both
        
        ejector = ejectorObject.GetComponent<ParticleSystem>();
        casingClipPlayer = ejectorObject.GetComponentInChildren<SoundFXRandomizer>();
        laser = laserBeam.GetComponent<Beam>();
        // Puts all the animators on unscaled time, to match the Time.unscaledTime timers used
        // throughout.
        SidearmAnimUnscaled(true);

        muzzleFlash.SetActive(false);
		initialized = true;
    }

    private void Update()
    {
        // Ready light.
        if (CurrentAmmo <= 0)
        {
            readyLight.color = Color.red;
        } else if (Handlegun.Holstered) {
            if (CurrentAmmo < MaxAmmo)
            {
                readyLight.color = Color.yellow;
            } else { 
                readyLight.color = Color.green;
            }
        } else {
            readyLight.color = Color.black;
        }

		// Muzzle flash.
		if (Time.unscaledTime <= hideFlash && flashHidden)
		{
			SetMuzzleFlashActive(true);
		}
		else if (Time.unscaledTime > hideFlash && !flashHidden)
		{
			SetMuzzleFlashActive(false);
		}

        // Lockon pole and icon update.
        if (InMissileMode)
        {
            lockIndicator.AimedAt = AimingAt;
        }

        // Laser Fire On Tick
        if (laserBeam.activeSelf) {
            // Shuts the beam off when the mode changed away from the laser or when Fire stopped
            // extending laserOffAt.
            if (CurrentPowerUp != PowerUpType.SLaser || Time.unscaledTime >= laserOffAt) {
                laserOffAt = 0;
                laserBeam.SetActive(false);
                SidearmAnim.SetBool("HoldingLaser", false);
                if (CurrentPowerUp == PowerUpType.SLaser) {
                    // Ignore the point at which we released the button.
                    CurrentAmmo--;
                }
                // Zeroing this also keeps the drain loop below from running on the frame the beam
                // shuts off.
                laserFireTimeSinceAmmoLoss = 0;
            }

            if (CurrentPowerUp == PowerUpType.SLaser) { 
                float ammoPerSec = (maxLaserAmmoPerSec - minLaserAmmoPerSec)
                * Mathf.Pow(laser.CurrentBeamLength / laser.beamRange, laserDrainExponent) + minLaserAmmoPerSec;
                // At 28.75 ammo per second the interval is about 0.0348 s. Gathered time of 0.1 s
                // drains 2 ammo and leaves about 0.030 s for the next frame.
                while (laserFireTimeSinceAmmoLoss > 1 / ammoPerSec) {
                    CurrentAmmo--;
                    laserFireTimeSinceAmmoLoss -= 1 / ammoPerSec;
                }
            }
        }

        // Charge reaching fire point
        if (chargeShotProjectile != null && Time.unscaledTime > releaseShotAt)
        {
			hideFlash = Time.unscaledTime + betweenBurstFireRate / Slomo.FiringSpeed;

			// Unparents the projectile so it stops following the gun once launched.
			chargeShotProjectile.transform.parent = null;
			chargeShotProjectile.GetComponent<ParticleSystem>().Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
			chargeEffectAnim.SetBool("ChargingShot", false);

			// set shot in motion
			Projectile p = chargeShotProjectile.GetComponent<Projectile>();
			p.ResumeCountdown();
			Animator chargeAnimator = chargeShotProjectile.GetComponent<Animator>();
			sidearmAudio.PlayChargeShot(chargeAnimator.GetBool("Charged"));
			// One second or more of charge gives full damage. Zero gives the minimum. Anything
			// between follows the curve described at damageChargeRate.
			if (chargeDuration >= 1)
			{
				p.damage = chargeShotMaxDamage;
			}
			else if (chargeDuration > 0)
			{
				p.damage = (chargeShotMaxDamage - chargeShotMinDamage) * Mathf.Pow(chargeDuration, damageChargeRate) + chargeShotMinDamage;
			}
			else
			{
				p.damage = chargeShotMinDamage;
			}
			// The Rigidbody is added only at release, so the projectile rides the gun without
			// physics while charging.
			Rigidbody r = chargeShotProjectile.AddComponent<Rigidbody>();
			r.mass = 0.1f;
			r.drag = 0;
			r.angularDrag = 0;
			r.isKinematic = false;
			r.useGravity = false;
			r.collisionDetectionMode = CollisionDetectionMode.Continuous;
			r.constraints = RigidbodyConstraints.FreezeRotation;
			Vector3 projectileVelocity = chargeShotFirePoint.forward * (chargeAnimator.GetBool("Charged") ? chargedProjectileForce : unchargedProjectileForce);
			// With ForceMode.Impulse the velocity change is impulse divided by the 0.1 mass. The
			// player term therefore adds exactly Player.Follower.speed, while the fire-point term
			// adds ten times the force: 15 becomes 150 units per second.
			projectileVelocity += Player.Follower.transform.forward * (r.mass * Player.Follower.speed);
			r.AddForce(projectileVelocity, ForceMode.Impulse);

			chargeAnimator.SetTrigger("Fire");

			chargeShotProjectile = null;

			// A full charge costs 2 ammo. At 1 ammo left, the setter clamps the result to 0.
			CurrentAmmo -= chargeDuration >= 1 ? 2 : 1;
        }
    }
    
    private void FixedUpdate()
    {
		// Aim checks and pending shots run only while the gun is held; otherwise the aim target
		// and lock are cleared.
		if (Handlegun.BeingHeld)
		{
			// Aiming logic
			Hitable newAimedAt = null;
			Hitable targetPriorityHitable = null;
			Vector3 forward = transform.TransformDirection(Vector3.forward);
			// Casts along the gun's forward from firePoint and fills aimHits with up to 10 hits.
			int hitCount = Physics.SphereCastNonAlloc(firePoint.position, lockAimRadius, forward, aimHits, effectiveRange, aimLayerMask, QueryTriggerInteraction.Ignore);
			if (hitCount > 0)
			{
				// Set aimedAt
				// Prioritized lock-on
				for (int i = 0; i < hitCount; i++)
				{
					RaycastHit r = aimHits[i];
					if (r.collider != null)
					{
						targetPriorityHitable = r.collider.gameObject.GetComponent<Hitable>();
						if (targetPriorityHitable != null)
						{
							if (newAimedAt == null || targetPriorityHitable.priority > newAimedAt.priority)
							{
								newAimedAt = targetPriorityHitable;
							}
						}
					}
				}

				// If aiming at a target
				if (newAimedAt != null)
				{
					// Tell it we aimed at it so it can update its animations and such
					if (newAimedAt.aimedAt != null)
					{
						// The aim callback fires with true on every physics step the target stays
						// aimed at, not only when aiming begins.
						newAimedAt.aimedAt.Invoke(true);
					}
				}
			}

			// Tell old one we stopped aiming at it
			if (AimingAt != null && AimingAt != newAimedAt && AimingAt.aimedAt != null)
			{
				AimingAt.aimedAt.Invoke(false);
			}
			AimingAt = newAimedAt;

			// Firing parallels fixed update so that it doesn't fire postrender if the framerate is very low but there's enough time.
			if (shotTaken)
			{
				if (CurrentPowerUp == PowerUpType.SSpread)
				{ SpreadFired(); }
				else if (CurrentPowerUp == PowerUpType.Flak)
				{ FlakFired(); }
				else if (CurrentPowerUp == PowerUpType.None)
				{ BulletFired(); }
				shotTaken = false;
			}
		}
		else if (AimingAt != null)
		{
			// Tell old one we stopped aiming at it
			if (AimingAt.aimedAt != null)
			{
				AimingAt.aimedAt.Invoke(false);
			}
			AimingAt = null;
			lockIndicator.EndLockOn();
		}
    }

    // General approach to generalization is reversing the order of bullet firing and say instantiate a prefab.
    public void Fire()
    {
        // stop firing
        if (fireLock || Time.timeScale == 0 || Slomo.State == SlowMotionState.Stop || CurrentPowerUp == PowerUpType.Sword)
		{
			return;
		}

		if (InMissileMode)
		{
			// Passing true leaves missile mode without launching a missile, then normal firing
			// continues.
			ExitMissileMode(true);
		}

        // check if player has ammo left and shooting is not on cooldown
        if (CurrentAmmo <= 0)
		{
			if (!playedClick)
			{
				playedClick = true;
				source.PlayOneShot(emptySound);
			}
			return;
		}

        switch (CurrentPowerUp)
        {
            case PowerUpType.SSpread:
                if (CanFire())
                {
                    // Only starts the animator trigger; the pellets are cast later, when
                    // FireSpread's flag reaches FixedUpdate.
                    nextFire = Time.unscaledTime + spreadRateOfFire / Slomo.FiringSpeed;
                    SidearmAnim.SetTrigger("FireSpread");
                }
                return;
            case PowerUpType.SLaser:
                if (!laserBeam.activeSelf)
				{
					// The first call turns the beam on and starts the flash and start sound.
					hideFlash = Time.unscaledTime + betweenBurstFireRate / Slomo.FiringSpeed;
					laserBeam.SetActive(true);
					SidearmAnim.SetBool("HoldingLaser", true);
                    source.PlayOneShot(startLaserFireClip);
                }

                // We want to start counting ammo loss when the player pulls the trigger and the laser isn't active before pulling the trigger.
                // We don't want to state a count up when the just let off the trigger, so always shut off the laser after the fire time has passed.
                laserOffAt = Time.unscaledTime + 1 / minLaserAmmoPerSec;
                // Each Fire call adds this frame's unscaled time, scaled by firing speed, for
                // Update to convert into ammo loss.
                laserFireTimeSinceAmmoLoss += Time.unscaledDeltaTime * Slomo.FiringSpeed;

                return;
            case PowerUpType.Flak:
                if (CanFire()) {
					nextFire = Time.unscaledTime + flakRateOfFire / Slomo.FiringSpeed;
					SidearmAnim.SetTrigger("FireFlak");
				}
                return;
            case PowerUpType.Handcannon:
				if (chargeShotProjectile == null) {
					// Start projectile charge
					Transform t = Instantiate(shotPrefab, chargeShotFirePoint);
					chargeShotProjectile = t.gameObject;
					t.GetComponent<Projectile>().PauseCountdown();
					t.GetComponent<Animator>().updateMode = SidearmAnim.updateMode;
					chargeEffectAnim.SetBool("ChargingShot", true);
					chargeDuration = 0;
				}

				// sync frame of release with the next frame
				releaseShotAt = Time.unscaledTime + Time.unscaledDeltaTime;
				// For example, 30 calls of about 0.0167 s at firing speed 1 add up to roughly 0.5
				// s of charge.
				chargeDuration += Time.unscaledDeltaTime * Slomo.FiringSpeed;
				return;
        }

		// Bullet
        if (CanFire())
        {
            currentBurstCount++;
            if (currentBurstCount < burstCount)
            {
                nextFire = Time.unscaledTime + duringBurstFireRate / Slomo.FiringSpeed;
            } else {
                nextFire = Time.unscaledTime + betweenBurstFireRate / Slomo.FiringSpeed;
                currentBurstCount = 0;
            }

            // Only an animator trigger; the raycast happens once FireBullet's flag reaches
            // FixedUpdate.
            SidearmAnim.SetTrigger("Fire");
        }
    }

    public void ReleaseTrigger()
    {
        playedClick = false;
    }

    /// <summary>
    /// Defers the actual shot to FixedUpdate.
    /// </summary>
    public void FireBullet()
    {
        shotTaken = true;
    }

    /// <summary>
    /// One raycast along the gun's forward; ammo drops by one whether or not it hits.
    /// </summary>
    private void BulletFired()
    {
		// Takes care of most logic for firing now.
		hideFlash = Time.unscaledTime + betweenBurstFireRate / Slomo.FiringSpeed;
		Handlegun.Actor?.WeaponFireRumble();

		Vector3 rayVec = transform.TransformDirection(Vector3.forward);

		if (Physics.Raycast(firePoint.position, rayVec, out hit, effectiveRange, hitLayerMask, QueryTriggerInteraction.Ignore))
		{
			bool playeffect = false;
			// fire a raycast from the end of the sidearm and check for hits
			hitable = hit.collider.gameObject.GetComponent<Hitable>();
			if (hitable != null && hitable.onHit != null)
			{
				// if spongy hitable but its laser vulnerable, play alert sound
				if (hitable.sidearmDamageMultiplier <= 0 && (aimLayerMask == (aimLayerMask | (1 << hit.collider.gameObject.layer))))
				{
                    Player.PlayArmorHitAudio();
				}

				playeffect = true;
				// Damage scales linearly with the multiplier. A multiplier of 0 still invokes
				// onHit, with zero damage.
				hitData = new HitData(damage * hitable.sidearmDamageMultiplier, hit.point, rayVec, gameObject, hitable.hitParticlesSidearm, hit.normal);
				hitData.weakpointHit = hitable.isWeakpoint;
				hitable.onHit.Invoke(hitData);
            }

			// The tracer line is drawn only when debugTracers is on and a line renderer exists.
			if (lineRenderer && debugTracers)
			{
				lineRenderer.ShowLine(firePoint.position, firePoint.position + rayVec * hit.distance, playeffect);
			}
		}
		else if (lineRenderer && debugTracers)
		{
			lineRenderer.ShowLine(firePoint.position, firePoint.position + rayVec * effectiveRange, false);
		}

		// decrease the ammo count.
		CurrentAmmo--;
	}

    public void FireSpread()
    {
        shotTaken = true;
    }

    private void SpreadFired()
    {
        hideFlash = Time.unscaledTime + betweenBurstFireRate / Slomo.FiringSpeed;

        Handlegun.Actor?.WeaponFireRumble();

        tracers.Emit(tracerCount);

        Vector3 rayVec = transform.TransformDirection(Vector3.forward);
        // rayVec keeps its straight-ahead value for pellet 0; later pellets overwrite it.
        for (int i = 0; i < spreadShotPelletCount; i++)
		{
			if (i > 0)
			{
				Vector2 rotation = UnityEngine.Random.insideUnitCircle * (spreadMaxAngle / 45f); // 1 on joystick = 45 degrees for full spread.
				// The offset is added in local right and up before TransformDirection. With
				// spreadMaxAngle 1 its radius is at most 1/45, about 0.022, which is roughly 1.27
				// degrees off center.
				rayVec = transform.TransformDirection(Vector3.forward + (Vector3.right * rotation.x) + (Vector3.up * rotation.y));
			}

			if (Physics.Raycast(firePoint.position, rayVec, out hit, spreadEffectiveRange, hitLayerMask, QueryTriggerInteraction.Ignore))
			{
				bool playeffect = false;
				hitable = hit.collider.gameObject.GetComponent<Hitable>();
				if (hitable != null && hitable.onHit != null)
				{
					if (hitable.sidearmDamageMultiplier <= 0 && (aimLayerMask == (aimLayerMask | (1 << hit.collider.gameObject.layer))))
					{
                        Player.PlayArmorHitAudio();
                    }

					// linearly scaled damage expended into UnityEngine.Mathf.Pow(, exponent) if resisted
					playeffect = true;
					float d = spreadDamage * hitable.sidearmDamageMultiplier;
					// Multipliers of 1 or more, and of 0 or less, stay linear. Only values
					// strictly between 0 and 1 are raised to spreadArmoredExponent.
					if (hitable.sidearmDamageMultiplier < 1 && hitable.sidearmDamageMultiplier > 0)
					{
						d = spreadDamage * Mathf.Pow(hitable.sidearmDamageMultiplier, spreadArmoredExponent);
					}
					hitData = new HitData(d, hit.point, rayVec, gameObject, hitable.hitParticlesSidearm, hit.normal);
					hitData.weakpointHit = hitable.isWeakpoint;
					hitable.onHit.Invoke(hitData);
                }

				if (lineRenderer && debugTracers)
				{
					lineRenderer.ShowLine(firePoint.position, firePoint.position + rayVec * hit.distance, playeffect);
				}
            } else if (lineRenderer && debugTracers) {
                lineRenderer.ShowLine(firePoint.position, firePoint.position + rayVec * spreadEffectiveRange, false);
            }
        }

        // decrease the ammo count.
        CurrentAmmo--;
    }

    public void FireFlak()
    {
        shotTaken = true;
    }

    /// <summary>
    /// On a direct hit, deals bullet damage using damage (not flakDamage) and spawns flak beyond
    /// the arming range. Failing that, a sphere cast finds nearby targets. On a full miss, the flak
    /// is placed at a fixed distance. Each case costs one ammo.
    /// </summary>
    private void FlakFired()
    {
        hideFlash = Time.unscaledTime + betweenBurstFireRate / Slomo.FiringSpeed;

        Handlegun.Actor?.WeaponFireRumble();

        Vector3 rayVec = transform.TransformDirection(Vector3.forward);
        int flakHitCount;
        
        if (Physics.Raycast(firePoint.position, rayVec, out hit, flakEffectiveRange, hitLayerMask, QueryTriggerInteraction.Ignore))
        {
            bool playeffect = false;
            hitable = hit.collider.gameObject.GetComponent<Hitable>();
            if (hitable != null && hitable.onHit != null)
            {
                if (hitable.sidearmDamageMultiplier <= 0 && (aimLayerMask == (aimLayerMask | (1 << hit.collider.gameObject.layer))))
                {
                    Player.PlayArmorHitAudio();
                }

                playeffect = true;
                hitData = new HitData(damage * hitable.sidearmDamageMultiplier, hit.point, rayVec, gameObject, hitable.hitParticlesSidearm, hit.normal);
                hitData.weakpointHit = hitable.isWeakpoint;
                hitable.onHit.Invoke(hitData);
            }

            // Flak does not penetrate, and bullets can't archive themselves because the trigger collision detection happens on a seperate process
            // until it is fixed or a special variant of the bullet hit detection is made, just check if there was a hit and give special immediate bullshit for flak.
            if (hit.distance >= flakArmingRange)
            {
                Component flak = Instantiate(flakPrefab, hit.point, transform.rotation);
                flak.GetComponent<Rigidbody>().velocity = rayVec * flakVelocityMod;
                flak.GetComponent<Flak>().Burst(hit.point, flakDamage, hitLayerMask);
            }

            if (lineRenderer && debugTracers)
            {
                lineRenderer.ShowLine(firePoint.position, firePoint.position + rayVec * hit.distance, playeffect);
            }
        } else if ((flakHitCount = Physics.SphereCastNonAlloc(firePoint.position + rayVec.normalized * flakArmingRange, flakArmingRadius, rayVec, aimHits, flakEffectiveRange - flakArmingRange, flakTriggerMask, QueryTriggerInteraction.Ignore)) > 0) {
            // Different ray mask. Go off mid-air enemies other than flak. Check in general if they'd be in split's trigger range.
            // The hits come in no set order, so the nearest one is taken.
            hit = aimHits[0];
            for (int i = 1; i < flakHitCount; i++) {
                if (aimHits[i].distance < hit.distance) hit = aimHits[i];
            }
            Vector3 explodePos = (firePoint.position + rayVec *
            (hit.distance + flakArmingRange));
            Component flak = Instantiate(flakPrefab, explodePos, transform.rotation);
            flak.GetComponent<Rigidbody>().velocity = rayVec * flakVelocityMod;
            flak.GetComponent<Flak>().Burst(explodePos, flakDamage, hitLayerMask);
            if (lineRenderer && debugTracers) {
                lineRenderer.ShowLine(firePoint.position, firePoint.position + rayVec * hit.distance, true);
            }
        } else {
            // With the defaults of 100 and 5, the flak appears 95 units out.
            Vector3 explodePos = (firePoint.position + rayVec *
            // Subtract armingRange so that position is the same as if we had hit something
            (flakMissExplodeDist - flakArmingRange));
            Component flak = Instantiate(flakPrefab, explodePos, transform.rotation);
            flak.GetComponent<Rigidbody>().velocity = rayVec * flakVelocityMod;
            flak.GetComponent<Flak>().Burst(explodePos, flakDamage, hitLayerMask);
            if (lineRenderer && debugTracers)
            {
                lineRenderer.ShowLine(firePoint.position, firePoint.position + rayVec * flakEffectiveRange, false);
            }
        }

        CurrentAmmo--;
    }

    /// <summary>
    /// Called only from ExitMissileMode when a target is locked. Afterwards the counter shows the
    /// remaining missile count.
    /// </summary>
    private void FireMissile() {
        if (missilePod.MissilesAvailable > 0) {
            // Don't press the button unless it can fire right away.
            missilePod.FireMissile(lockIndicator.LockedTarget);
            ammoCounter.text = missilePod.MissilesAvailable.ToString();

            lockIndicator.EndLockOn();
        } else {
			source.PlayOneShot(emptySound);
        }
    }

    /// <summary>
    /// Emits one casing, then plays its sound after CASING_TRAVEL_TIME.
    /// </summary>
    public void EjectCasing()
    {
        ejector.Emit(1);

		StartCoroutine(PlayCasingSound());
    }

	/// <summary>
	/// Leaves sword mode first (PerformSwap zeros ammo), then leaves missile mode without firing,
	/// then marks a reload unless paused.
	/// </summary>
	public void Reload()
	{
		SidearmAnim.SetBool("SightsOn", false);

		if (CurrentPowerUp == PowerUpType.Sword)
		{
			// Turn off  Powerup
			CurrentPowerUp = lastWasNormal ? PowerUpType.None : Player.SidearmPowerUp;
			PerformSwap();
		}

		if (InMissileMode)
		{
			ExitMissileMode(false);
		}

		if (Time.timeScale > 0)
		{
			// && binds before ||, so this reloads when empty, or when below MaxAmmo with
			// reloadEmptyOnly off. At 20 of 50 with reloadEmptyOnly on, nothing happens.
			if (CurrentAmmo == 0 || CurrentAmmo < MaxAmmo && !DataManager.saveData.reloadEmptyOnly)
			{
				// Dropping from positive to 0 runs the setter's empty branch, which can also
				// auto-holster when autoReload is on. The next line covers the case where ammo was
				// already 0.
				CurrentAmmo = 0;
				SidearmAnim.SetBool("IsEmpty", true);
				SidearmAnim.SetBool("Reloading", true);
            }
        }
    }

	/// <summary>
	/// Leaves ammo at 0 with Swapping set; the refill waits for FillAmmo.
	/// </summary>
	public void PerformSwap()
	{
		CurrentAmmo = 0;
		SidearmAnim.SetBool("IsEmpty", true);
		SidearmAnim.SetBool("Swapping", true);
	}

	/// <summary>
	/// MaxAmmo reads CurrentPowerUp, so the power-up must be set before this runs.
	/// </summary>
	public void FillAmmo()
	{
		CurrentAmmo = MaxAmmo;
        currentBurstCount = 0;
		playedClick = false;
		saberReload = false;
		SidearmAnim.SetBool("IsEmpty", false);
		SidearmAnim.SetBool("Reloading", false);
		SidearmAnim.SetBool("Swapping", false);
	}

    /// <summary>
    /// Toggles between no power-up and the player's stored one, and does nothing if none is stored.
    /// PoweredUp fills ammo, then PerformSwap empties it again until FillAmmo.
    /// </summary>
    public void CyclePowerUp()
    {
		if (Player.SidearmPowerUp == PowerUpType.None)
		{
			return;
		}

        if (CurrentPowerUp == PowerUpType.None)
        {
	        CurrentPowerUp = Player.SidearmPowerUp;
        }
        else
        {
	        CurrentPowerUp = PowerUpType.None;
        }

		PoweredUp(CurrentPowerUp, true);
		PerformSwap();
	}

	public bool AttemptSidearmDraw()
	{
		// Allowed when not reloading or swapping, and when the other gun is not held unless Slomo
		// allows both.
		return !IsBusy && (!Handlegun.PartnerBeingHeld || Slomo.CanDrawBothGuns());
	}

	public bool AttemptSwordDraw()
	{
		bool drawingSword = AttemptSidearmDraw() && !Hand.SwapLocked;
		if (drawingSword)
		{
			// Records the mode before the sword replaces it, then fills to maxSwordAmmo.
			lastWasNormal = CurrentPowerUp == PowerUpType.None;
			CurrentPowerUp = PowerUpType.Sword;
            CurrentAmmo = MaxAmmo;
        }
		return drawingSword;
	}

	public void LockFire(bool isLocked)
	{
		fireLock = isLocked;
	}

    public void GotMissiles(PowerUpType type) {
        // Refreshes the counter only in missile mode and only for missile pickups.
        if (InMissileMode) {
            if (type == PowerUpType.Missile || type == PowerUpType.MissileLarge) {
                StartCoroutine(UpdateMissileCounter());
            }
        }
    }

    private IEnumerator UpdateMissileCounter() {
        yield return null;  //Have to wait a frame or numbers don't sync up.
        ammoCounter.text = missilePod.MissilesAvailable.ToString();
    }

    IEnumerator PlayCasingSound()
    {
        yield return new WaitForSeconds(CASING_TRAVEL_TIME);
        casingClipPlayer.PlayRandomClip(true);
    }

    /// <summary>
    /// Only the five listed types change state; any other type returns with nothing changed.
    /// Augment children are matched by name, every unmatched child is turned off, and None turns
    /// all of them off.
    /// </summary>
    public void PoweredUp(PowerUpType type, bool playAudio)
	{
		if (!initialized)
		{
			Initialize();
		}

		switch (type)
        {
			case PowerUpType.Flak:
			case PowerUpType.SLaser:
			case PowerUpType.SSpread:
			case PowerUpType.Handcannon:
			case PowerUpType.None:

				CurrentPowerUp = type;
				PlayPowerupAudio = playAudio;

				foreach (Transform child in augmentContainer)
				{
					if (child.name == "Spread" && type == PowerUpType.SSpread)
					{
						child.gameObject.SetActive(true);
					}
					else if (child.name == "Flak" && type == PowerUpType.Flak)
					{
						child.gameObject.SetActive(true);
					}
					else if (child.name == "Laser" && type == PowerUpType.SLaser)
					{
						child.gameObject.SetActive(true);
					}
					else if (child.name == "ChargeShot" && type == PowerUpType.Handcannon)
					{
						child.gameObject.SetActive(true);
					}
					else
					{
						child.gameObject.SetActive(false);
					}
				}

                FillAmmo();
				break;

			// ability for some abilities and not others to change weapons
			default:
				break;
		}
	}

    /// <summary>
    /// Showing enables one flash for the current mode; sword and unlisted types use the default.
    /// Hiding turns all five off.
    /// </summary>
    private void SetMuzzleFlashActive(bool active)
    {
        if (active)
        {
            switch (CurrentPowerUp)
            {
                case PowerUpType.Flak:
                    muzzleFlashFlak.SetActive(true);
                    break;
				case PowerUpType.SSpread:
                    muzzleFlashSpread.SetActive(true);
                    break;
                case PowerUpType.SLaser:
                    muzzleFlashLaser.SetActive(true);
                    break;
                case PowerUpType.Handcannon:
                    muzzleFlashCharge.SetActive(true);
                    break;
                default:
                    muzzleFlash.SetActive(true);
                    break;
            }
            flashHidden = false;
        }
        else
        {
            muzzleFlash.SetActive(false);
            muzzleFlashSpread.SetActive(false);
            muzzleFlashFlak.SetActive(false);
            muzzleFlashCharge.SetActive(false);
            muzzleFlashLaser.SetActive(false);
            flashHidden = true;
        }
    }

    private bool CanFire()
    {
        return Time.unscaledTime >= nextFire;
    }

	/// <summary>
	/// A missile launches only when dontFire is false and a target is locked.
	/// </summary>
	public void ExitMissileMode(bool dontFire = false)
	{
        if (!dontFire && lockIndicator.LockedTarget != null)
        {
            FireMissile();
        }

        seekingAudio.enabled = false;

        InMissileMode = false;

        missilePod.ClosePod();
        missileIcon.SetActive(false);

        // Reassigning the field through the setter rewrites the counter from the missile count
        // back to ammo. At 0 ammo it shows "00" without running the empty branch.
        CurrentAmmo = currentAmmo;
        lockIndicator.EndLockOn();

        foreach (GameObject go in missileSights)
        {
            go.SetActive(false);
        }

        foreach (GameObject go in normalSights)
        {
            go.SetActive(true);
        }
    }

    public void EnterMissileMode()
	{
        // Returns with nothing changed when no missiles are available.
        if (missilePod.MissilesAvailable <= 0)
        {
            return;
        }

        InMissileMode = true;

        missilePod.OpenPod();
        missileIcon.SetActive(true);

		ammoCounter.text = missilePod.MissilesAvailable.ToString();

        foreach (GameObject go in missileSights)
        {
            go.SetActive(true);
        }

        foreach (GameObject go in normalSights)
        {
            go.SetActive(false);
        }

        seekingAudio.enabled = true;

        // Seeds the indicator right away rather than waiting for the next Update.
        lockIndicator.AimedAt = AimingAt;
    }

    private void SidearmAnimUnscaled(bool unscaled)
    {
        // All seven animators switch together, so the gun, charge effect and flashes keep to one
        // clock.
        SidearmAnim.updateMode = unscaled ? AnimatorUpdateMode.UnscaledTime : AnimatorUpdateMode.Normal;
        chargeEffectAnim.updateMode = unscaled ? AnimatorUpdateMode.UnscaledTime : AnimatorUpdateMode.Normal;
        muzzleFlash.GetComponent<Animator>().updateMode = unscaled ? AnimatorUpdateMode.UnscaledTime : AnimatorUpdateMode.Normal;
        muzzleFlashSpread.GetComponent<Animator>().updateMode = unscaled ? AnimatorUpdateMode.UnscaledTime : AnimatorUpdateMode.Normal;
        muzzleFlashFlak.GetComponent<Animator>().updateMode = unscaled ? AnimatorUpdateMode.UnscaledTime : AnimatorUpdateMode.Normal;
        muzzleFlashCharge.GetComponent<Animator>().updateMode = unscaled ? AnimatorUpdateMode.UnscaledTime : AnimatorUpdateMode.Normal;
        muzzleFlashLaser.GetComponent<Animator>().updateMode = unscaled ? AnimatorUpdateMode.UnscaledTime : AnimatorUpdateMode.Normal;
    }
 
    public void SidearmAnimSpeed(float speed)
    {
        // Fetches each flash Animator on every call and gives all seven the same speed.
        SidearmAnim.speed = speed;
        chargeEffectAnim.speed = speed;
        muzzleFlash.GetComponent<Animator>().speed = speed;
        muzzleFlashSpread.GetComponent<Animator>().speed = speed;
        muzzleFlashFlak.GetComponent<Animator>().speed = speed;
        muzzleFlashCharge.GetComponent<Animator>().speed = speed;
        muzzleFlashLaser.GetComponent<Animator>().speed = speed;
    }

    private void SlomoChange(SlowMotionState state)
    {
        ParticleSystem.MainModule ejectorMain = ejector.main;
        // Only particles emitted after the change take the new lifetime.
        ejectorMain.startLifetime = state == SlowMotionState.Normal ? fullSpeedDuration : slowMotionDuration;
    }
}
