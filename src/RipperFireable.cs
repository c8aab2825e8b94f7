using UnityEngine;

public class RipperFireable : Fireable
{
	public Transform firePoint;
	public Transform projectile;
	public Follower firingFollower;
	[Tooltip("If true the ripper projectile is placed at its spot instead of launched to it.")]
	public bool placeInsteadOfLaunch;
	public Vector2 placeDistanceRange;
	public float projectileForce = 5f;
	public float addedSpeed = 30f;
	[Tooltip("Max angle from forward a fired projectile can go.")]
	public float fireVariance;
	private int lastUsedLane;

	// Tells if the ripper fireable is ready to fire or not.
	public override bool ReadyToFire()
    {
		return base.ReadyToFire();
    }

	// Updates the ripper to fire at a new fire rate based on an inputted float.
	public void SetFiringSpeed(float fireSpeed)
    {
		fireRate = fireSpeed;
    }

	// Plays sound and fires a ripper.
    public override void Fire(AudioSource source, Vector3 movementVelocity)
    {
        base.Fire(source, movementVelocity);

		Ripper ripper = Instantiate(projectile, firingFollower.transform.position, firingFollower.transform.rotation).GetComponentInChildren<Ripper>();
		// The ripper is spawned at the follower's pose so it gets that rotation, then it is moved
		// to the fire point.
		ripper.transform.position = firePoint.transform.position;
		Vector2 variance = Random.insideUnitCircle * (fireVariance / 45f);
		Vector3 projectileForward = firePoint.TransformDirection(Vector3.forward + Vector3.right * variance.x + Vector3.up * variance.y) * projectileForce + movementVelocity;
		// Random.Range with ints excludes the maximum, so lanes run from 1 to Lanes. A repeat of
		// the last lane is bumped up by one, and a bump past the top wraps to 1.
		int laneAsked = Random.Range(0, IncrementalRoadMesh.Lanes) + 1;
		if (laneAsked == lastUsedLane)
        {
			laneAsked += 1;
			if (laneAsked > IncrementalRoadMesh.Lanes)
            {
				laneAsked = 1;
            }
        }
		if(placeInsteadOfLaunch)
        {
			// Placement uses the player's distance along the path plus a random offset taken from
			// the x to y range.
			ripper.Place(Player.DistanceOnPath + Random.Range(placeDistanceRange.x, placeDistanceRange.y), laneAsked);
        }
        else
        {
			ripper.Launch(firingFollower.speed + addedSpeed, projectileForward, firingFollower.DistanceOnPath, laneAsked);
        }
		lastUsedLane = laneAsked;

    }
}
