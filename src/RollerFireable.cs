using System.Collections.Generic;
using UnityEngine;

public class RollerFireable : Fireable
{
	public BasicDroneBehavior droneBehavior;
	public List<Roller> rollers;

	// Tells if the roller fireable is ready to fire or not.
	public override bool ReadyToFire()
    {
		// An empty list blocks firing, and a missing drone behavior lets the rollers drop
		// anywhere.
		if (Time.time >= nextFire && rollers.Count > 0)
		{
			if (droneBehavior == null || droneBehavior.IsInDropZone)
			{
				nextFire = Time.time + fireRate;
				return true;
			}
				
		}
		return false;
	}

    // Plays sound and releases Roller.
    public override void Fire(AudioSource source, Vector3 movementVelocity)
    {
        base.Fire(source, movementVelocity);
		// Null rollers at the front are thrown away until a live one is released; IsEmpty is set
		// only when the last roller is released.
		while (rollers.Count > 0)
		{
			if (rollers[0] != null)
			{
				rollers[0].ReleaseRoller(movementVelocity);
				rollers.RemoveAt(0);
				if (rollers.Count <= 0)
				{
					IsEmpty = true;
				}
				return;
			}
			else
			{
				rollers.RemoveAt(0);
			}
		}
	}

	// Goes through the collection of Rollers and "Destroys them" in the GotDestroyed function.
	public void DestroyAllRollers()
    {
		foreach(Roller roll in rollers)
        {
			// The null-conditional skips rollers that are already destroyed. The list itself is
			// not cleared here.
			roll?.GotDestroyed();
        }
    }
}
