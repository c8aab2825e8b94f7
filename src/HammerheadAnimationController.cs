/*
 * Each public method makes one change elsewhere: it sets the shared slow-motion state, advances
 * the boss phase controller, or sets the mover's goal.
 */
using UnityEngine;

public class HammerheadAnimationController : MonoBehaviour
{
    public BossPhaseController phaseController;
    public HammerheadMovement mover;
    Animator anim;

    void Awake()
    {
        anim = GetComponent<Animator>();
    }

    public void StartBossSlomo()
    {
        Slomo.State = SlowMotionState.SlowingBoss;
    }

    public void StartPhase1()
    {
        // phaseController and mover must be assigned before these methods run, or they throw.
        phaseController.AdvancePhase(1);
    }

    public void DeathDive()
    {
        mover.CurrentGoal = HammerheadMoveGoal.DeathDown;
    }
}
