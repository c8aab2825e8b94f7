/*
 * Applies a named quad loadout. After the base configuration, the first QuadConfiguration whose
 * configName matches sets which weapon objects are active, assigns both turrets and sets the point
 * value; with no match, only the base configuration applies.
 */
using UnityEngine;

public class QuadPartManager : EnemyPartManager
{

    public GameObject weaponGimbal;
    public SniperFireable sniperFire;
    public GameObject missileLauncher;
    public GameObject grenadeLauncher;
    public GameObject beamDeployer;
    public TurretMountManager rightTurretMount;
    public TurretMountManager leftTurretMount;

    public bool UsesBeam { get; private set; }

    public override void ConfigureByName(string name, bool awardsPoints)
    {
        base.ConfigureByName(name, awardsPoints);
        QuadConfiguration[] configs = GetComponents<QuadConfiguration>();
        foreach (QuadConfiguration c in configs)
        {
            if (c.configName == name)
            {
                AssignWeapons(c.weapons);
                rightTurretMount.AssignTurret(c.rightTurret);
                leftTurretMount.AssignTurret(c.leftTurret);
                pointValue = awardsPoints ? c.pointValue : 0;
                return;
            }
        }
    }

    private void AssignWeapons(QuadWeapons weapons)
    {
        // Weapons is a bit-flag set, so each launcher is checked separately and several may be
        // active together.
        missileLauncher.SetActive((weapons & QuadWeapons.Missile) != 0);
        grenadeLauncher.SetActive((weapons & QuadWeapons.Grenade) != 0);

        this.UsesBeam = (weapons & QuadWeapons.Beam) != 0;

        beamDeployer.SetActive(UsesBeam);
        // The boss always has the beam, but we stop updates of it by turning off the sniper cannon logic
        sniperFire.enabled = !UsesBeam;

        // Reads activeSelf right after the SetActive calls above, so the gimbal shows only when a
        // launcher is on.
        weaponGimbal.SetActive(missileLauncher.activeSelf || grenadeLauncher.activeSelf);
    }
}
