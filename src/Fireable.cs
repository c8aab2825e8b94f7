/*
 * Base weapon that plays a fire clip and provides a plain time-based cooldown, which subclasses
 * override. nextFire is the shared state: ReadyToFire advances it by fireRate on success,
 * ResetNextFire and Init reschedule it, and FireCooldown reads it.
 */
using UnityEngine;

public class Fireable : MonoBehaviour
{
    public string fireableName;
    public AudioClip fireClip;
    public float fireRate = 3f;
    public string animationTrigger;
    public bool overridesBasic = true;

    protected float nextFire;

    // Stops regular fire so a special attack can take place.
    public bool IsEmpty { get; set; }

    public virtual bool ReadyToFire()
    {
        if (Time.time >= nextFire)
        {
            nextFire = Time.time + fireRate;
            return true;
        }
        return false;
    }

    public void ResetNextFire(float delay = 0)
    {
        // A delay of zero or less falls back to fireRate; for example, a delay of 0 with the
        // default gives 3 seconds.
        nextFire = Time.time + (delay > 0 ? delay : fireRate);
    }

    public void Init(float firstFireOffset)
    {
        // This staggers the first shot; for example, an offset of 1 with a fireRate of 3 puts it 4
        // seconds out.
        nextFire = Time.time + fireRate + firstFireOffset;
    }

    public virtual void Fire(AudioSource source, Vector3 movementVelocity)
    {
        if (fireClip != null && source != null)
        {
            // The clip is only reassigned when it differs, and Play restarts it in either case.
            if (source.clip != fireClip)
            {
                source.clip = fireClip;
            }
            source.Play();
        }
    }

    public virtual void MovePatternChanged(MovePattern newPattern)
    {

    }

    public bool FireCooldown { get { return Time.time < nextFire; } }
}
