/*
 * Moves a boss through up to four numbered phases, invoking the matching UnityEvent on each
 * change, and marks the boss destroyed as phase -1. Start can replay the phases in order, so a
 * scene can begin at a later phase with every earlier phase's events already applied.
 */
using UnityEngine;
using UnityEngine.Events;

public class BossPhaseController : MonoBehaviour {

    [Tooltip("For testing later phases.")]
    public int startingPhase;

    //handlers
    [SerializeField]
    [Tooltip("The actions that occur when entering Phase 1.")]
    [Header("Phase Change Events")]
    public UnityEvent onPhaseOne;
    [Tooltip("The actions that occur when entering Phase 2.")]
    [SerializeField]
    public UnityEvent onPhaseTwo;
    [Tooltip("The actions that occur when entering Phase 3.")]
    [SerializeField]
    public UnityEvent onPhaseThree;
    [Tooltip("The actions that occur when entering Phase 4.")]
    [SerializeField]
    public UnityEvent onPhaseFour;
    [Tooltip("The actions that occur when this unit is destroyed.")]
    [SerializeField]
    public UnityEvent onDestroyed;


    /// <summary>
    /// This is 0 until a phase is entered and -1 after GotDestroyed.
    /// </summary>
    public int CurrentPhase
    {
        get;
        private set;
    }

	/// <summary>
	/// Enters phases 1 through startingPhase in ascending order; for example, 3 fires the phase
	/// one, two and three events in turn. Values above 4 stop at phase 4.
	/// </summary>
	void Start () {
        if (startingPhase > 0)
        {
            EnterPhase(1);
        }
        if (startingPhase > 1)
        {
            EnterPhase(2);
        }
        if (startingPhase > 2)
        {
            EnterPhase(3);
        }
        if (startingPhase > 3)
        {
            EnterPhase(4);
        }
    }

    /// <summary>
    /// Does nothing for the current phase or for numbers outside 1–4; unlike AdvancePhase, it can
    /// move backward.
    /// </summary>
    public void EnterPhase(int phaseNumber)
    {
        if (phaseNumber == CurrentPhase)
        {
            return;
        }

        if (phaseNumber == 1)
        {
            CurrentPhase = 1;
            if (onPhaseOne != null)
            {
                onPhaseOne.Invoke();
            }
        }
        else if (phaseNumber == 2)
        {
            CurrentPhase = 2;
            if (onPhaseTwo != null)
            {
                onPhaseTwo.Invoke();
            }
        }
        else if (phaseNumber == 3)
        {
            CurrentPhase = 3;
            if (onPhaseThree != null)
            {
                onPhaseThree.Invoke();
            }
        }
        else if (phaseNumber == 4)
        {
            CurrentPhase = 4;
            if (onPhaseFour != null)
            {
                onPhaseFour.Invoke();
            }
        }
    }

    public void AdvancePhase(int phaseNumber)
    {
        if (phaseNumber > CurrentPhase)
        {
            EnterPhase(phaseNumber);
        }
    }

    public void GotDestroyed()
    {
        CurrentPhase = -1;
        AchievementManager.IncrementAchievement("weakpoint100");
        if (onDestroyed != null)
        {
            onDestroyed.Invoke();
        }
    }

    /// <summary>
    /// Particles are parented to the boss so they move with it, facing along the hit direction with
    /// hitUp as up.
    /// </summary>
    public void HitSparks(HitData hitData)
    {
        if (hitData.hitParticles)
        {
            Instantiate(hitData.hitParticles, hitData.hitLocation, Quaternion.LookRotation(hitData.hitDirection, hitData.hitUp), transform);
        }
    }
}
