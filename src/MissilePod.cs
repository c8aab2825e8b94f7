using UnityEngine;
using UnityEngine.SceneManagement;


public class MissilePod : MonoBehaviour
{

	/// <summary>
	/// Maximum missiles in the hanger.
	/// </summary>
	const int MAX_MISSILES = 6;
	/// <summary>
	/// How many missiles are added with each powerup.
	/// </summary>
	const int MISSILES_PER_POWERUP = 2;
	/// <summary>
	/// Collection of missiles to toggle visiblity of to portray amount of available missiles.
	/// </summary>
	public GameObject[] missilesInPod;
	/// <summary>
	/// From where to launch missiles.
	/// </summary>
	public Transform firePoint;
	/// <summary>
	/// What to launch.
	/// </summary>
	public Transform missilePrefab;
	/// <summary>
	/// Bike's launchpod.
	/// </summary>
	Animator podAnim;

	void OnEnable()
	{
		PowerUp.gotAmmoPowerUp += GotMissiles;
	}

	void OnDisable()
	{
		PowerUp.gotAmmoPowerUp -= GotMissiles;
	}

	int missileCount;
	/// <summary>
	/// Gets or sets the missiles available.
	/// </summary>
	/// <value>The missiles available.</value>
	public int MissilesAvailable
	{
		get
		{
			return missileCount;
		}
		set
		{
			missileCount = value;
			// Keeps the count between 0 and MAX_MISSILES, for example 5 + 4 gives 6.
			if (missileCount < 0)
			{
				missileCount = 0;
			}
			else if (missileCount > MAX_MISSILES)
			{
				missileCount = MAX_MISSILES;
			}
			for (int i = 0; i < missilesInPod.Length; i++)
			{
				// Shows the first missileCount pod models; any beyond MAX_MISSILES are never
				// shown.
				missilesInPod[i].SetActive(missileCount > i);
			}
			// Mirrors the clamped count into Player so it carries across scenes.
			Player.MissileCount = missileCount;
		}
	}

	// Use this for initialization
	void Start()
	{
		podAnim = GetComponent<Animator>();
		// Credits scenes start with an empty pod.
		if (SceneManager.GetActiveScene().name.ToLower().Contains("credits"))
		{
			Player.MissileCount = 0;
		}
		// Writes the backing field directly, so the pod models are not refreshed here.
		missileCount = Player.MissileCount;
		if(Player.InfiniteMissiles)
			missileCount = MAX_MISSILES;
	}

	/// <summary>
	/// Send out the missile launcher.
	/// </summary>
	public void FireMissile(Transform target)
	{
		// When missiles are infinite the count is never decremented.
		if (!Player.InfiniteMissiles)
			MissilesAvailable -= 1;
		Vector3 velocityAtRelease = Player.Bike.transform.forward * Player.Follower.speed;
		// Spawns one frame ahead along the bike's path so the moving bike does not overrun the new
		// missile.
		Transform instance = Instantiate<Transform>(missilePrefab, firePoint.position + (velocityAtRelease * Time.deltaTime), firePoint.rotation);
		instance.GetComponent<PlayerMissile>().FireZeMissile(target, velocityAtRelease);
	}

	/// <summary>
	/// Opens the pod to let out missiles.
	/// </summary>
	public void OpenPod()
	{
		podAnim.SetBool("PodOpen", true);
	}

	/// <summary>
	/// Closes the pod to house missiles.
	/// </summary>
	public void ClosePod()
	{
		podAnim.SetBool("PodOpen", false);
	}

	/// <summary>
	/// Adds to the missile count when rewarded with a powerup.
	/// </summary>
	/// <param name="type">Type of powerups that added missiles.</param>
	void GotMissiles(PowerUpType type)
	{
		if (type == PowerUpType.Missile)
		{
			MissilesAvailable += MISSILES_PER_POWERUP;
		}
		else if (type == PowerUpType.MissileLarge)
		{
			// A large pickup adds twice the normal amount, 4 missiles.
			MissilesAvailable += MISSILES_PER_POWERUP * 2;
		}
	}
}
