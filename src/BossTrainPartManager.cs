/*
 * Gives each turret mount on a car a random weapon from a TurretPicks set, and locks or unlocks
 * all of their fire controls together.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossTrainPartManager : MonoBehaviour
{
    [Tooltip("How many cars ahead this car must be before turrets activate.")]
    public int maxDistanceForTurrets;

    public TurretMountManager[] turrets;

    private List<TurretFireControl> fireControls = new List<TurretFireControl>();
    private bool turretsEnabled = true;

    public void AssignTurrets(TurretPicks picks)
    {
        foreach (TurretMountManager turret in turrets)
        {
            turret.AssignTurret(picks.GetRandomPick());
            // Each call appends to fireControls, so assigning twice lists each mount's control
            // twice.
            fireControls.Add(turret.GetComponent<TurretFireControl>());
        }
    }

    public void EnableTurrets(bool enabled)
    {
        // turretsEnabled starts true, so EnableTurrets(true) does nothing until the turrets have
        // been disabled.
        if (turretsEnabled == enabled)
        {
            return;
        }

        turretsEnabled = enabled;

        foreach (TurretFireControl fireControl in fireControls)
        {
            fireControl.FireLocked = !enabled;
        }
    }
}
