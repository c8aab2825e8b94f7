using UnityEngine;

public class MainGun : MonoBehaviour
{
	/// <summary>
	/// Generic Firepoint used by any single-barreled weapon.
	/// </summary>
	public Transform firePoint;

	// A reference to the powerups display on the weapon.
	public MainGunPowerupDisplay powerupDisplay;

	// A reference to the animator for the Bike.
	public Animator bikeAnim;

	[Header("Basic Fire")]
	/// <summary>
	/// Prefab used for the projectiles.
	/// </summary>
	public Transform projectile;

	/// <summary>
	/// How fast that ammunition will fire.
	/// </summary>
	public float fireRate = 0.5f;

	/// <summary>
	/// How much forward force to give to the projectile.
	/// </summary>
	public float projectileForce = 15;

	/// <summary>
	/// Audio for default weapon fire.
	/// </summary>
	public AudioClip fireClip;

	[Header("Twin Shot")]
	public GameObject twinGun;
	/// <summary>
	/// Firepoint used when the twin gun is engaged.
	/// </summary>
	public Transform twinFirePoint;

	[Header("Spread Shot")]
	/// <summary>
	/// How fast spread shot weapon will fire.
	/// </summary>
	public float spreadFireRate = 0.65f;
	/// <summary>
	/// How many pellets per spread shot.
	/// </summary>
	public int spreadPelletCount = 5;
	/// <summary>
	/// How many pellets per cluster shot.
	/// </summary>
	public int clusterPelletCount = 3;
	/// <summary>
	/// Difference between each pellet, in degrees for spread fire.
	/// </summary>
	public float spreadAngle = 2;
	/// <summary>
	/// How much forward force is added to spread shot pellets.
	/// </summary>
	public float spreadProjectileForce = 10;
	/// <summary>
	/// Audio for spread shot weapon fire.
	/// </summary>
	public AudioClip spreadShotClip;

	[Header("Burster")]
	/// <summary>
	/// Explosive projectile to fire with the burster weapon.
	/// </summary>
	public Transform bursterProjectile;
	/// <summary>
	/// How fast burster weapon will fire.
	/// </summary>
	public float bursterFireRate = 1;
	/// <summary>
	/// The amount of force given (will be slower than a basic projectile).
	/// </summary>
	public float bursterProjectileForce = 7;
	/// <summary>
	/// Audio for burster weapon fire.
	/// </summary>
	public AudioClip bursterShotClip;
	/// <summary>
	/// Angle each cluster pellet is offset from each other, in degrees.
	/// </summary>
	public float clusterSpreadAngle = 5;
	/// <summary>
	/// How fast cluster weapon will fire.
	/// </summary>
	public float clusterFireRate = 1.5f;

	[Header("Beam")]
	/// <summary>
	/// Beam object to fire with the Beam weapon.
	/// </summary>
	public GameObject beamObject;
	public GameObject twinBeamObject;
	/// <summary>
	/// Audio for beam weapon to start firing.
	/// </summary>
	public AudioClip startBeamFireClip;

	[Header("Arcbeam")]
	/// <summary>
	/// Projectile to fire with the Electron beam weapon.
	/// </summary>
	public Transform arcBeamProjectile;
	/// <summary>
	/// How fast Arcbeam weapon will fire.
	/// </summary>
	public float arcBeamFireRate = 1;
	/// <summary>
	/// The amount of force given (will be slower than a basic projectile).
	/// </summary>
	public float arcBeamForce = 2;
	/// <summary>
	/// Audio for arc beam weapon fire.
	/// </summary>
	public AudioClip arcFireClip;

	[Header("Machine Gun")]
	/// <summary>
	/// Projectile to use for the machine gun.
	/// </summary>
	public Transform machineGunProjectile;
	/// <summary>
	/// How fast machine gun will fire.
	/// </summary>
	public float machineGunFireRate = 0.1f;
	/// <summary>
	/// The amount of force to add to the projectile.
	/// </summary>
	public float machineGunForce = 20;
	/// <summary>
	/// Audio for gun fire.
	/// </summary>
	public AudioClip machineGunFireClip;

	[Header("Blaster")]
	/// <summary>
	/// Projectile used for blaster.
	/// </summary>
	public Transform blasterProjectile;
	/// <summary>
	/// How fast blaster will fire.
	/// </summary>
	public float blasterFireRate = 0.2f;
	/// <summary>
	/// How much force to put behind the projectile.
	/// </summary>
	public float blasterForce = 10;
	/// <summary>
	/// Audio for blaster firing.
	/// </summary>
	public AudioClip blasterFireClip;

	[Header("Thumper")]
	/// <summary>
	/// Projectile to use for thumper.
	/// </summary>
	public Transform thumperProjectile;
	/// <summary>
	/// How rapidly Thumper will fire.
	/// </summary>
	public float thumperFireRate = 0.25f;
	/// <summary>
	/// How much force will be exerted on the projectile.
	/// </summary>
	public float thumperForce = 8;
	/// <summary>
	/// Audio for thumper firing.
	/// </summary>
	public AudioClip thumperShotClip;

	/// <summary>
	/// Read by other scripts to tell when the gun fired recently; it is set one fire interval ahead
	/// on every shot.
	/// </summary>
	public static float firingSlowdownUntil;
	/// <summary>
	/// Time after which Update hides both beam objects; FireBeam pushes it forward two frames on
	/// every call.
	/// </summary>
	float beamOffAt;
	MainGunType gunType;
	float nextFire, nextTwinFire;
	/// <summary>
	/// Interval between shots for the current gun type, written by GetFiringMode through PoweredUp.
	/// </summary>
	float usedFireRate = 0.5f;
	/// <summary>
	/// True for projectile weapons, which alternate main and twin shots half an interval apart;
	/// false for the beam, which fires both barrels in the same frame.
	/// </summary>
	bool chainFiring;

	// Audio
	AudioSource source, twinSource;
	float basePitch = 0.8f;

	void Awake()
	{
		source = GetComponent<AudioSource>();
		twinSource = twinGun.GetComponent<AudioSource>();
		// Takes the pitch set on the AudioSource as the base; the machine gun, blaster and thumper
		// vary around it and GetFiringMode restores it.
		basePitch = source.pitch;
		// gunType still holds its default value here, since PoweredUp has not run yet.
		powerupDisplay.ChangeDisplay(gunType, PowerUpType.None);
	}

	void Update()
	{
		// Cleanup beam weapons when they expire
		if (Time.time >= beamOffAt)
		{
			beamObject.SetActive(false);
			twinBeamObject.SetActive(false);
		}
	}

	delegate void FiringDelegate(bool isTwin);

	/// <summary>
	/// Get the weapon fire method associated with the weapons fire rate;
	/// </summary>
	/// <param name="rateOfFire">Rate of fire to obey.</param>
	/// <returns>The method associated with the fire rate.</returns>
	FiringDelegate GetFiringMode(out float rateOfFire)
	{
		// Resets pitch left randomized by the machine gun, blaster or thumper so other weapons
		// play at the base pitch.
		source.pitch = basePitch;
		twinSource.pitch = basePitch;
		switch (gunType)
		{
			case MainGunType.Spread:
			case MainGunType.TwinSpread:
				rateOfFire = spreadFireRate;
				chainFiring = true;
				return FireSpread;
			case MainGunType.Burster:
			case MainGunType.TwinBurster:
				rateOfFire = bursterFireRate;
				chainFiring = true;
				return FireBurster;
			case MainGunType.Cluster:
			case MainGunType.TwinCluster:
				rateOfFire = clusterFireRate;
				chainFiring = true;
				// Cluster shares FireBurster, which checks gunType to fire clusterPelletCount
				// shells instead of one.
				return FireBurster;
			case MainGunType.Beam:
			case MainGunType.TwinBeam:
				// One frame per shot, so a held trigger refreshes the beam every frame.
				rateOfFire = Time.deltaTime;
				chainFiring = false;
				return FireBeam;
			case MainGunType.Arcbeam:
			case MainGunType.TwinArcbeam:
				rateOfFire = arcBeamFireRate;
				chainFiring = true;
				return FireArcBeam;
			case MainGunType.MachineGun:
			case MainGunType.TwinMachineGun:
				rateOfFire = machineGunFireRate;
				chainFiring = true;
				return FireMachineGun;
			case MainGunType.Blaster:
			case MainGunType.TwinBlaster:
				rateOfFire = blasterFireRate;
				chainFiring = true;
				return FireBlaster;
			case MainGunType.Thumper:
			case MainGunType.TwinThumper:
				rateOfFire = thumperFireRate;
				chainFiring = true;
				return FireThumper;
			default:
				rateOfFire = fireRate;
				chainFiring = true;
				return FireBasicCannon;
		}
	}

	/// <summary>
	/// Stays null until PoweredUp has run at least once; FireMainGun calls it without a check.
	/// </summary>
	FiringDelegate firingMethod;

	/// <summary>
	/// Fires the weapon if able.
	/// </summary>
	public void FireMainGun()
	{
		// Block fire if game is paused
		if(Time.timeScale == 0)
			return;
		
		// See if the gun can fire based on its fire rate
		if (Time.time >= nextFire)
		{
			// Fire the weapon and attempt to engage twin fire point if appropriate
			bikeAnim.SetTrigger("Recoil");
			firingMethod(false);
			nextFire = Time.time + usedFireRate;
			firingSlowdownUntil = Time.time + usedFireRate;
			if (chainFiring)
			{
				// Schedules the twin shot halfway through the main interval without pulling an
				// already later twin time earlier. With a rate of 0.5 fired at t = 10, the twin
				// may fire from 10.25.
				if (nextTwinFire < Time.time + usedFireRate / 2f)
				{
					nextTwinFire = Time.time + usedFireRate / 2f;
				}
			}
			else if(Player.MainGunPowerUps.Contains(PowerUpType.Twin))
			{
				firingMethod(true);
				firingSlowdownUntil = Time.time + usedFireRate;
			}
		}
		else
		{
			// Attempt to engage the twin fire point if its time to do that
			if (chainFiring && Player.MainGunPowerUps.Contains(PowerUpType.Twin) && Time.time >= nextTwinFire)
			{
				firingMethod(true);
				firingSlowdownUntil = Time.time + usedFireRate;
				// After a twin shot the main barrel waits half an interval and the twin a full
				// one, which keeps the two barrels alternating. With a rate of 0.5 at t = 10.25,
				// main fires at 10.5 and twin at 10.75.
				nextTwinFire = Time.time + usedFireRate;
				nextFire = Time.time + usedFireRate / 2f;
			}
		}
	}

	/// <summary>
	/// Fires the most basic version of the weapon.
	/// </summary>
	void FireBasicCannon(bool fromTwin = false)
	{
		if (fromTwin)
			twinSource.PlayOneShot(fireClip);
		else
			source.PlayOneShot(fireClip);

		Transform shootPoint = fromTwin ? twinFirePoint : firePoint;
		// Builds the firing direction from the rail's up vector and the fire point's right axis,
		// so shots follow the track rather than the muzzle's tilt.
		Vector3 fireDirection = Vector3.Cross(Player.Follower.transform.up, -shootPoint.right);
		Transform instance = Instantiate(projectile, shootPoint.position, Quaternion.LookRotation(fireDirection));
		Rigidbody rb = instance.GetComponent<Rigidbody>();
		// Adds mass times rail speed to the impulse so the projectile also carries the bike's
		// forward speed and does not fall behind it.
		Vector3 velocity = instance.forward * (projectileForce + (rb.mass * Player.Follower.speed));
		rb.AddForce(velocity, ForceMode.Impulse);
	}

	/// <summary>
	/// Fires a spray of projectiles.
	/// </summary>
	void FireSpread(bool fromTwin = false)
	{
		if (fromTwin)
			twinSource.PlayOneShot(spreadShotClip);
		else
			source.PlayOneShot(spreadShotClip);

		Transform shootPoint = fromTwin ? twinFirePoint : firePoint;
		Vector3 fireDirection = Vector3.Cross(Player.Follower.transform.up, -shootPoint.right);
		// Each bullet spread by an angle on its axis, hopefully they all firework out a bit
		for (int i = 0; i < spreadPelletCount; i++)
		{
			float pelletAngle = 0;
			if (i > 0)
			{
				// Figure out firework position manually
				pelletAngle = spreadAngle * Mathf.Ceil(i / 2f) * (i % 2 == 0 ? 1 : -1);
				// Mirrors the fan on the twin barrel so the two spreads are symmetric.
				pelletAngle = fromTwin ? -pelletAngle : pelletAngle;
			}
			Transform instance = Instantiate(projectile, shootPoint.position, Quaternion.LookRotation(fireDirection));
			instance.RotateAround(instance.position, instance.up, pelletAngle);
			Rigidbody rb = instance.GetComponent<Rigidbody>();
			Vector3 velocity = instance.forward * (spreadProjectileForce + (rb.mass * Player.Follower.speed));
			rb.AddForce(velocity, ForceMode.Impulse);
		}
	}

	/// <summary>
	/// Fires a burster projectile forward, or instantiates a cluster bomb.
	/// </summary>
	void FireBurster(bool fromTwin = false)
	{
		if (fromTwin)
			twinSource.PlayOneShot(bursterShotClip);
		else
			source.PlayOneShot(bursterShotClip);

		Transform shootPoint = fromTwin ? twinFirePoint : firePoint;
		Vector3 fireDirection = Vector3.Cross(Player.Follower.transform.up, -shootPoint.right);
		for (int count = gunType == MainGunType.Cluster || gunType == MainGunType.TwinCluster ? clusterPelletCount : 1, i = 0; i < count; i++)
		{
			float pelletAngle = 0;
			if (i > 0)
			{
				// Figure out firework position manually
				pelletAngle = clusterSpreadAngle * Mathf.Ceil(i / 2f) * (i % 2 == 0 ? 1 : -1);
				pelletAngle = fromTwin ? -pelletAngle : pelletAngle;
			}
			Transform instance = Instantiate(bursterProjectile, shootPoint.position, Quaternion.LookRotation(fireDirection));
			instance.RotateAround(instance.position, instance.up, pelletAngle);
			Rigidbody rb = instance.GetComponent<Rigidbody>();
			Vector3 velocity = instance.forward * (bursterProjectileForce + (rb.mass * Player.Follower.speed));
			rb.AddForce(velocity, ForceMode.Impulse);
		}
	}

	/// <summary>
	/// Fire a beam of energy.
	/// </summary>
	void FireBeam(bool fromTwin = false)
	{
		// Keeps the beam alive for two frames past this call; Update turns it off if no new call
		// arrives in that time.
		beamOffAt = Time.time + (Time.deltaTime * 2);
		Transform shootPoint = fromTwin ? twinFirePoint : firePoint;
		Vector3 fireDirection = Vector3.Cross(Player.Follower.transform.up, -shootPoint.right);

		if (fromTwin)
		{
			// The start clip plays only when the beam switches on, not on every frame it is
			// refreshed.
			if (!twinBeamObject.activeSelf)
			{
				twinBeamObject.SetActive(true);
				twinSource.PlayOneShot(startBeamFireClip);
			}
			twinBeamObject.transform.rotation = Quaternion.LookRotation(fireDirection);
		}
		else
		{
			if (!beamObject.activeSelf)
			{
				beamObject.SetActive(true);
				source.PlayOneShot(startBeamFireClip);
			}
			beamObject.transform.rotation = Quaternion.LookRotation(fireDirection);
		}
	}

	/// <summary>
	/// Fires an electron beam projectile forward.
	/// </summary>
	void FireArcBeam(bool fromTwin = false)
	{
		if (fromTwin)
			twinSource.PlayOneShot(arcFireClip);
		else
			source.PlayOneShot(arcFireClip);

		Transform shootPoint = fromTwin ? twinFirePoint : firePoint;
		Vector3 fireDirection = Vector3.Cross(Player.Follower.transform.up, -shootPoint.right);
		Transform instance = Instantiate(arcBeamProjectile, shootPoint.position, Quaternion.LookRotation(fireDirection));
		Rigidbody rb = instance.GetComponent<Rigidbody>();
		Vector3 velocity = instance.forward * (arcBeamForce + (rb.mass * Player.Follower.speed));
		rb.AddForce(velocity, ForceMode.Impulse);
	}

	/// <summary>
	/// Fires a machine gun projectile.
	/// </summary>
	void FireMachineGun(bool fromTwin = false)
	{
		if (fromTwin)
		{
			// The pitch varies by 0.2 either way per shot so rapid fire does not sound uniform;
			// GetFiringMode resets it when the gun changes.
			twinSource.pitch = Random.Range(basePitch - 0.2f, (basePitch + 0.2f));
			twinSource.PlayOneShot(machineGunFireClip);
		}
		else
		{
			source.pitch = Random.Range(basePitch - 0.2f, (basePitch + 0.2f));
			source.PlayOneShot(machineGunFireClip);
		}

		Transform shootPoint = fromTwin ? twinFirePoint : firePoint;
		Vector3 fireDirection = Vector3.Cross(Player.Follower.transform.up, -shootPoint.right);
		Transform instance = Instantiate(machineGunProjectile, shootPoint.position, Quaternion.LookRotation(fireDirection));
		Rigidbody rb = instance.GetComponent<Rigidbody>();
		Vector3 velocity = instance.forward * (machineGunForce + (rb.mass * Player.Follower.speed));
		rb.AddForce(velocity, ForceMode.Impulse);
	}

	/// <summary>
	/// Fires blaster projectile.
	/// </summary>
	void FireBlaster(bool fromTwin = false)
	{
		if (fromTwin)
		{
			twinSource.pitch = Random.Range(basePitch - 0.2f, (basePitch + 0.2f));
			twinSource.PlayOneShot(blasterFireClip);
		}
		else
		{
			source.pitch = Random.Range(basePitch - 0.2f, (basePitch + 0.2f));
			source.PlayOneShot(blasterFireClip);
		}

		Transform shootPoint = fromTwin ? twinFirePoint : firePoint;
		Vector3 fireDirection = Vector3.Cross(Player.Follower.transform.up, -shootPoint.right);
		Transform instance = Instantiate(blasterProjectile, shootPoint.position, Quaternion.LookRotation(fireDirection));
		Rigidbody rb = instance.GetComponent<Rigidbody>();
		Vector3 velocity = instance.forward * (blasterForce + (rb.mass * Player.Follower.speed));
		rb.AddForce(velocity, ForceMode.Impulse);
	}

	/// <summary>
	/// Fires thumper mortar projectile.
	/// </summary>
	void FireThumper(bool fromTwin = false)
	{
		if (fromTwin)
		{
			twinSource.pitch = Random.Range(basePitch - 0.2f, (basePitch + 0.2f));
			twinSource.PlayOneShot(thumperShotClip);
		}
		else
		{
			source.pitch = Random.Range(basePitch - 0.2f, (basePitch + 0.2f));
			source.PlayOneShot(thumperShotClip);
		}

		Transform shootPoint = fromTwin ? twinFirePoint : firePoint;
		Vector3 fireDirection = Vector3.Cross(Player.Follower.transform.up, -shootPoint.right);
		Transform instance = Instantiate(thumperProjectile, shootPoint.position, Quaternion.LookRotation(fireDirection));
		Rigidbody rb = instance.GetComponent<Rigidbody>();
		Vector3 velocity = instance.forward * (thumperForce + (rb.mass * Player.Follower.speed));
		rb.AddForce(velocity, ForceMode.Impulse);
	}

	/// <summary>
	/// Updates the main gun type from the collected powerups.
	/// </summary>
	public void PoweredUp(PowerUpType playedAudio = PowerUpType.None)
	{
		// The twin barrel is only ever switched on here, never off.
		if (Player.MainGunPowerUps.Contains(PowerUpType.Twin) && !twinGun.activeSelf)
		{
			twinGun.SetActive(true);
		}

		// Priority order: the laser power-up wins over Burster, Burster over plain Twin, and
		// MSpread is checked before MachineGun at every level. The laser with MSpread gives the
		// Arcbeam, and with MachineGun the Blaster.
		if (Player.MainGunPowerUps.Contains(PowerUpType.MLaser))
		{
			if (Player.MainGunPowerUps.Contains(PowerUpType.Twin))
			{
				if (Player.MainGunPowerUps.Contains(PowerUpType.MSpread))
				{
					gunType = MainGunType.TwinArcbeam;
				}
				else if (Player.MainGunPowerUps.Contains(PowerUpType.MachineGun))
				{
					gunType = MainGunType.TwinBlaster;
				}
				else
				{
					gunType = MainGunType.TwinBeam;
				}
			}
			else if (Player.MainGunPowerUps.Contains(PowerUpType.MSpread))
			{
				gunType = MainGunType.Arcbeam;
			}
			else if (Player.MainGunPowerUps.Contains(PowerUpType.MachineGun))
			{
				gunType = MainGunType.Blaster;
			}
			else
			{
				gunType = MainGunType.Beam;
			}
		}
		else if (Player.MainGunPowerUps.Contains(PowerUpType.Burster))
		{
			if (Player.MainGunPowerUps.Contains(PowerUpType.Twin))
			{
				if (Player.MainGunPowerUps.Contains(PowerUpType.MSpread))
				{
					gunType = MainGunType.TwinCluster;
				}
				else if (Player.MainGunPowerUps.Contains(PowerUpType.MachineGun))
				{
					gunType = MainGunType.TwinThumper;
				}
				else
				{
					gunType = MainGunType.TwinBurster;
				}
			}
			else if (Player.MainGunPowerUps.Contains(PowerUpType.MSpread))
			{
				gunType = MainGunType.Cluster;
			}
			else if (Player.MainGunPowerUps.Contains(PowerUpType.MachineGun))
			{
				gunType = MainGunType.Thumper;
			}
			else
			{
				gunType = MainGunType.Burster;
			}
		}
		else if (Player.MainGunPowerUps.Contains(PowerUpType.Twin))
		{
			if (Player.MainGunPowerUps.Contains(PowerUpType.MSpread))
			{
				gunType = MainGunType.TwinSpread;
			}
			else if (Player.MainGunPowerUps.Contains(PowerUpType.MachineGun))
			{
				gunType = MainGunType.TwinMachineGun;
			}
			else
			{
				gunType = MainGunType.Twin;
			}
		}
		else if (Player.MainGunPowerUps.Contains(PowerUpType.MSpread))
		{
			gunType = MainGunType.Spread;
		}
		else if (Player.MainGunPowerUps.Contains(PowerUpType.MachineGun))
		{
			gunType = MainGunType.MachineGun;
		}
		else
		{
			gunType = MainGunType.Cannon;
		}

		powerupDisplay.ChangeDisplay(gunType, playedAudio);
		// The firing mode is rebuilt after every power-up change, which also sets usedFireRate and
		// chainFiring.
		firingMethod = GetFiringMode(out usedFireRate);
	}
}
