/*
 * Fires the "Land" animator trigger whenever any wave ends, whatever its number, and passes phase
 * changes to the controller.
 */
using UnityEngine;

public class BossPhaseSwitcher : MonoBehaviour {

    public BossPhaseController phaseController;

    /// <summary>
    /// Subscribed only while enabled.
    /// </summary>
    private void OnEnable()
    {
        WaveHandler.waveEnded += BeginLandingSequence;
    }

    private void OnDisable()
    {
        WaveHandler.waveEnded -= BeginLandingSequence;
    }

    public void ChangePhase(int phase)
    {
        phaseController.EnterPhase(phase);
    }

    private void BeginLandingSequence(int waveEnding)
    {
        GetComponent<Animator>().SetTrigger("Land");
    }
}
