using UnityEngine;

public class InfiniteRollerFireable : Fireable
{
	public Transform rollerPrefab;
	public Transform rollerLaunchPoint;

	// Tells if the roller fireable is ready to fire or not.
	public override bool ReadyToFire()
    {
		if (Time.time >= nextFire)
		{
			nextFire = Time.time + fireRate;
			return true;
		}
		return false;
	}

    // Plays sound and releases a new roller.
    public override void Fire(AudioSource source, Vector3 movementVelocity)
    {
        base.Fire(source, movementVelocity);

		// The roller is parented to the launch point, so it moves with it until ReleaseRoller is
		// called; there is no magazine, so this fireable never sets IsEmpty.
		Transform rollerTransform = Instantiate(rollerPrefab, rollerLaunchPoint);

		Roller roller = rollerTransform.GetComponent<Roller>();
		roller.ReleaseRoller(movementVelocity);
		
    }


}
