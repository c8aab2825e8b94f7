/*
 * Fires the spider tank's cannon and missiles through its Animator: Update triggers the cannon's
 * animation when it is ready and the tank is moving, and animation events call FireFireable by
 * name to launch every matching weapon with the tank's movement force.
 */
using UnityEngine;
using UnityEngine.Events;

public class SpiderTankFireControl : MonoBehaviour
{
    public SpiderTankMovement mover;
    public Fireable[] missileFireables;
    public Fireable cannon;

    Animator fireAnim;
    AudioSource source;

    void Awake()
    {
        fireAnim = GetComponent<Animator>();
        source = GetComponent<AudioSource>();
    }

    void Update()
    {
        if (cannon.gameObject.activeInHierarchy && cannon.ReadyToFire() && mover.MoveState != SpiderTankMovementState.Stopped)
            fireAnim.SetTrigger(cannon.animationTrigger);
    }

    // Plays back the animation of a missile, which calls back to it to actually fire
    public void FireFireable(string fireableName)
    {
        // Nothing fires while the tank is stopped, even if an animation event arrives.
        if (mover.MoveState == SpiderTankMovementState.Stopped) return;

        foreach (Fireable fireable in missileFireables)
        {
            if(fireable.fireableName == fireableName && fireable.enabled)
            {
                fireable.Fire(source, mover.MovementForce);
            }
        }
        // The cannon is matched separately from the missile array and is not checked for enabled.
        if (cannon.fireableName == fireableName)
        {
            cannon.Fire(source, mover.MovementForce); 
        }
    }

    public void StartMissileBarrage()
    {
        fireAnim.SetTrigger("MissileBarrage");
    }

    public void StopMissiles()
    {
        fireAnim.SetBool("StopMissiles", true);
    }

    public void IdleInterrupt()
    {
        fireAnim.SetBool("Idle", true);
    }

    public void ImposeFireDelay()
    {
        fireAnim.SetTrigger("Stumble");
        cannon.ResetNextFire(cannon.fireRate);
    }
}
