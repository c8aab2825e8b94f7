/*
 * Sets up turret mounts on spawn and releases them on request. ConfigureByName gives each mount in
 * turrets a DoubleGun and each mount in coreTurrets an Eye, then locks firing and swivel on both
 * groups. The two unlock methods release one group each, so the groups can be freed at different
 * times. Each mount needs a TurretFireControl on the same GameObject, or GetComponent returns null
 * and the lock calls fail.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class ManticorePartManager : EnemyPartManager
{
    public List<TurretMountManager> turrets;
    public List<TurretMountManager> coreTurrets;

    //use to lock turrets and other features of individual parts that need to be locked at spawn time.
    public override void ConfigureByName(string name, bool awardsPoints)
    {
        // The base setup runs first, and the turret locking is applied after it.
        base.ConfigureByName(name, awardsPoints);

        foreach (TurretMountManager turret in turrets)
        {
            turret.AssignTurret(TurretWeapon.DoubleGun);
            TurretFireControl ctrl = turret.GetComponent<TurretFireControl>();
            ctrl.FireLocked = true;
            ctrl.SwivelLock(true);
        }

        foreach (TurretMountManager turret in coreTurrets)
        {
            turret.AssignTurret(TurretWeapon.Eye);
            TurretFireControl ctrl = turret.GetComponent<TurretFireControl>();
            ctrl.FireLocked = true;
            ctrl.SwivelLock(true);
        }
    }

    /// <summary>
    /// Only clears the locks; the weapon assigned in ConfigureByName stays in place.
    /// </summary>
    public void UnlockTurrets()
    {
        foreach (TurretMountManager turret in turrets)
        {
            TurretFireControl ctrl = turret.GetComponent<TurretFireControl>();
            ctrl.FireLocked = false;
            ctrl.SwivelLock(false);
        }
    }

    public void UnlockCoreTurrets()
    {
        foreach (TurretMountManager turret in coreTurrets)
        {
            TurretFireControl ctrl = turret.GetComponent<TurretFireControl>();
            ctrl.FireLocked = false;
            ctrl.SwivelLock(false);
        }
    }
}
