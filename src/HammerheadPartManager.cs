/*
 * After the base configuration, assigns gun turrets to every mount in gunTurrets and missile
 * turrets to every mount in missileTurrets. Every swivel found under the gun mounts is locked and
 * kept in gunSwivels, so that UnlockTurrets can release them all later in one call.
 */
using System.Collections.Generic;
using UnityEngine;

public class HammerheadPartManager : EnemyPartManager
{
    public TurretMountManager[] gunTurrets;
    List<TurretSwivel> gunSwivels = new List<TurretSwivel>();

    public TurretMountManager[] missileTurrets;

    public override void ConfigureByName(string name, bool awardsPoints)
    {
        base.ConfigureByName(name, awardsPoints);
        foreach (TurretMountManager tM in gunTurrets)
        {
            tM.AssignTurret(TurretWeapon.Gun);
            foreach (TurretSwivel ts in tM.gameObject.GetComponentsInChildren<TurretSwivel>())
            {
                ts.LockSwivel();
                gunSwivels.Add(ts);
            }
        }
        foreach (TurretMountManager tM in missileTurrets)
        {
            tM.AssignTurret(TurretWeapon.Missile);
        }
    }

    public void UnlockTurrets()
    {
        foreach (TurretSwivel ts in gunSwivels)
        {
            ts.UnlockSwivel();
        }
    }
}
