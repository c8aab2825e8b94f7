/*
 * Counts lost turrets and advances the boss phase controller. With the defaults, the 3rd loss
 * moves it to phase 2 and the 8th to phase 3, each only if the current phase is lower.
 */
using UnityEngine;

public class HammerheadTurretTracker : MonoBehaviour
{
    public BossPhaseController phaseController;

    public int turretLossForPhase2 = 3;
    public int turretLossForPhase3 = 8;

    int currentTurretsLost = 0;

    public void LostATurret()
    {
        currentTurretsLost++;
        if (currentTurretsLost >= turretLossForPhase2 && phaseController.CurrentPhase < 2)
        {
            phaseController.AdvancePhase(2);
        }
        if (currentTurretsLost >= turretLossForPhase3 && phaseController.CurrentPhase < 3)
        {
            phaseController.AdvancePhase(3);
        }
    }
}
