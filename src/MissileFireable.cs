using System.Collections.Generic;
using UnityEngine;

public class MissileFireable : Fireable
{
    public ParticleSystem launchParticles;
    public List<Missile> missiles;
    [Tooltip("Used to push the missile further forward so it has time to aim.")]
    public float movementVelocityMultipier = 2;

    // Tells if the missile thrower is ready to fire or not.
    // The firing missile is determined by what is at the top of the missile queue.
    public override bool ReadyToFire()
    {
        if (Time.time >= nextFire)
        {
            // Null entries at the front are dropped until a live missile is found; if that missile
            // is not clear to launch, the queue waits rather than skipping ahead to the next one.
            while (missiles.Count > 0)
            {
                if (missiles[0] != null)
                {
                    if (missiles[0].ClearToLaunch())
                    {
                        // The cooldown starts only when a missile is actually ready, so a blocked
                        // missile does not use up the fire window.
                        nextFire = Time.time + fireRate;
                        return true;
                    }
                    break;
                }
                else
                {
                    missiles.RemoveAt(0);
                }
            }
        }
        return false;
    }

    // Plays sound and fires a missile.
    public override void Fire(AudioSource source, Vector3 movementVelocity)
    {
        base.Fire(source, movementVelocity);

        // Null entries are skipped the same way as in ReadyToFire, so the launched missile is the
        // first live one in the list.
        while (missiles.Count > 0)
        {
            if (missiles[0] != null)
            {
                launchParticles.transform.position = missiles[0].transform.position;
                launchParticles.Play();

                // The boost gives the missile extra forward travel so it has time to aim, for
                // example a multiplier of 2 turns a velocity of 10 into 20.
                missiles[0].FireZeMissile(movementVelocity * movementVelocityMultipier);
                missiles.RemoveAt(0);

                // IsEmpty is set only when the last missile leaves this way; removing missiles
                // through RemoveMissile never sets it.
                if (missiles.Count <= 0)
                {
                    IsEmpty = true;
                }
                return;
            }
            else
            {
                missiles.RemoveAt(0);
            }
        }
    }

    // Allows the sideman to remove a missile from the magazine, for example to fire the one missile that has been released and make it empty.
    public void RemoveMissile(Missile missile)
    {
        missiles.Remove(missile);
    }

    public void HideAllMissiles()
    {
        foreach (Missile missile in missiles)
        {
            // A destroyed missile left in the list would throw here, so null entries are
            // skipped.
            if (missile != null) missile.gameObject.SetActive(false);
        }
    }

    public void ShowAllMissiles()
    {
        foreach (Missile missile in missiles)
        {
            if (missile != null) missile.gameObject.SetActive(true);
        }
    }
}
