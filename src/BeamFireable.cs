/*
 * Drives a beam weapon from movement-pattern changes rather than from a timer. Switching to
 * Primary turns the drone to look down, and after one second it lets ReadyToFire return true once
 * so that Fire shows the beam. Switching to Secondary, or enabling the component, waits 1.5
 * seconds, then restores the player look and hides the beam.
 */
using System.Collections;
using UnityEngine;

public class BeamFireable : Fireable
{
    public GameObject beamObject;
    public BasicDroneBehavior behavior;

    bool restart = false;

    private void OnEnable()
    {
        ResetPosition();
    }

    public override bool ReadyToFire()
    {
        // restart is a one-shot flag that is cleared here, so each restart produces exactly one
        // Fire.
        if (restart)
        {
            restart = false;
            return true;
        }
        else { return false; }
    }

    public override void Fire(AudioSource source, Vector3 movementVelocity)
    {
        beamObject.SetActive(true);
        base.Fire(source, movementVelocity);
    }

    public override void MovePatternChanged(MovePattern newPattern)
    {
        if (newPattern == MovePattern.Primary)
        {
            RestartFiring();
        }
        else if (newPattern == MovePattern.Secondary)
        {
            ResetPosition();
        }
    }

    void ResetPosition()
    {
        StartCoroutine(DisableBeam());
    }

    void RestartFiring()
    {
        // overridesBasic stays true for the beam run and is cleared again in DisableBeam.
        overridesBasic = true;
        behavior.SetDownLook();
        StartCoroutine(EnableBeam());
    }

    IEnumerator DisableBeam()
    {
        yield return new WaitForSeconds(1.5f);
        overridesBasic = false;
        behavior.SetPlayerLook();
        beamObject.SetActive(false);
    }

    IEnumerator EnableBeam()
    {
        yield return new WaitForSeconds(1f);
        restart = true;
    }
}
