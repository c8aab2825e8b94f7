/*
 * Drives a lock-on marker from the Hitable that other code assigns to AimedAt. LateUpdate builds a
 * key from that Hitable's first persistent onHit listener and compares it with the tracked
 * candidate's key. Matching frames add to a locking timer, and other frames add to an away timer.
 * Steady aim for timeToLock calls EstablishLock. Away time past lockLossTolerance, or past
 * lockDuration once locked, calls EndLockOn.
 */
using UnityEngine;

/// <summary>
/// Follows the aimed target and locks on after steady aim. Timers use Time.deltaTime per
/// frame.
/// </summary>
public class LockOnIndicator : MonoBehaviour
{
    [Tooltip("How long you must be aiming at the target to lock on.")]
    public float timeToLock = 1.0f;
    [Tooltip("How long you can not be aiming at a potential target without losing lock-on time.")]
    public float lockLossTolerance = 0.5f;
    [Tooltip("How long a target remains locked after aiming away from it.")]
    public float lockDuration = 1.5f;

    Animator anim;
    /// <summary>
    /// The candidate is set when locking starts, but LockedTarget exposes it only after the lock is
    /// established.
    /// </summary>
    Transform lockOnTarget;
    bool locked;
    float lockingTime;
    /// <summary>
    /// The method name plus the target's instance ID, so the same method on different objects gives
    /// different keys; empty means there is no candidate.
    /// </summary>
    string lockingOnEventName = string.Empty;
    /// <summary>
    /// Counts consecutive seconds away from the candidate; any matching frame resets it.
    /// </summary>
    float awayFromlockTime;
    public Hitable AimedAt
    {
        get;
        set;
    }

    public Transform LockedTarget
    {
        get
        {
            if (locked)
                return lockOnTarget;
            else
                return null;
        }
    }

    void Awake()
    {
        anim = GetComponent<Animator>();
    }

    void LateUpdate()
    {
        // Once locked, any aim other than the locked key counts toward lockDuration, whether at
        // nothing or at a Hitable whose first listener has no target. For example, 1.5 s at 60 fps
        // is about 90 frames.
        if (locked)
        {
            if (AimedAt != null)
            {
                string hitMeMethodName = AimedAt.onHit.GetPersistentMethodName(0);
                var hitMeTarget = AimedAt.onHit.GetPersistentTarget(0);
                if (hitMeTarget != null)
                {
                    hitMeMethodName += hitMeTarget.GetInstanceID().ToString();
                    if (hitMeMethodName == lockingOnEventName)
                    {
                        awayFromlockTime = 0.0f;
                    }
                    else
                    {
                        awayFromlockTime += Time.deltaTime;
                        if (awayFromlockTime >= lockDuration)
                        {
                            EndLockOn();
                        }
                    }
                }
                else
                {
                    awayFromlockTime += Time.deltaTime;
                    if (awayFromlockTime >= lockDuration)
                    {
                        EndLockOn();
                    }
                }
            }
            else
            {
                awayFromlockTime += Time.deltaTime;
                if (awayFromlockTime >= lockDuration)
                {
                    EndLockOn();
                }
            }
        }
        else
        {
            if (AimedAt != null)
            {
                string hitMeMethodName = AimedAt.onHit.GetPersistentMethodName(0);
                var hitMeTarget = AimedAt.onHit.GetPersistentTarget(0);
                if (hitMeTarget != null)
                {
                    hitMeMethodName += hitMeTarget.GetInstanceID().ToString();
                    if (hitMeMethodName == lockingOnEventName)
                    {
                        lockingTime += Time.deltaTime;
                        awayFromlockTime = 0.0f;
                        if (lockingTime >= timeToLock)
                        {
                            EstablishLock();
                        }
                    }
                    else if(lockOnTarget == null)
                    {
                        // With no candidate yet, this Hitable becomes the candidate, and the
                        // current frame counts as locking time.
                        awayFromlockTime = 0.0f;
                        lockingTime = Time.deltaTime;
                        lockOnTarget = AimedAt.gameObject.transform;
                        lockingOnEventName = hitMeMethodName;
                        anim.SetBool("IsLocking", true);
                    }
                    else
                    {
                        // A different Hitable does not replace the candidate. It only runs down
                        // lockLossTolerance, and after that EndLockOn frees the next aimed Hitable
                        // to start.
                        awayFromlockTime += Time.deltaTime;
                        if (awayFromlockTime >= lockLossTolerance)
                        {
                            EndLockOn();
                        }
                    }
                }
                else
                {
                    awayFromlockTime += Time.deltaTime;
                    if (awayFromlockTime >= lockLossTolerance)
                    {
                        EndLockOn();
                    }
                }
            }
            else if (lockOnTarget != null)
            {
                awayFromlockTime += Time.deltaTime;
                if (awayFromlockTime >= lockLossTolerance)
                {
                    EndLockOn();
                }
            }
        }

        if (lockOnTarget != null)
        {
            // This also runs while still locking, so the marker follows the candidate before the
            // lock is established.
            transform.position = lockOnTarget.position;
        }
        transform.LookAt(Camera.main.transform);
    }

    /// <summary>
    /// Resets to the no-candidate state, including AimedAt, but does nothing while this component
    /// is inactive.
    /// </summary>
    public void EndLockOn()
    {
        if (isActiveAndEnabled)
        {
            anim.SetBool("IsLocking", false);
            AimedAt = null;
            lockOnTarget = null;
            locked = false;
            lockingTime = 0f;
            lockingOnEventName = string.Empty;
            awayFromlockTime = 0f;
        }
    }

    void EstablishLock()
    {
        locked = true;
        // The away timer restarts, so the locked phase begins with its full lockDuration.
        lockingTime = timeToLock;
        awayFromlockTime = 0.0f;
    }
}
