/*
 * Applies the first HarasserConfiguration whose configName matches: it toggles the missile
 * launcher and mine layer from the weapon flags, assigns both side turrets and sets the point
 * value, or 0 when no points are awarded. If no name matches, only the base configuration runs.
 */
using UnityEngine;

public class HarasserPartManager : EnemyPartManager
{
    public Transform weaponMount;

    public GameObject mineLayer;

    public TurretMountManager rightTurretMount;
    public TurretMountManager leftTurretMount;

    public GameObject enemyObject;
    public override void ConfigureByName(string name, bool awardsPoints)
    {
        base.ConfigureByName(name, awardsPoints);

        foreach (HarasserConfiguration configuration in GetComponents<HarasserConfiguration>())
        {
            if (configuration.configName == name)
            {
                AssignWeapons(configuration.weapons);
                rightTurretMount.AssignTurret(configuration.rightTurret);
                leftTurretMount.AssignTurret(configuration.leftTurret);
                pointValue = awardsPoints ? configuration.pointValue : 0;
                return;
            }
        }
    }

    void AssignWeapons(HarasserWeapons weapons)
    {
        // Only direct children of weaponMount with that exact name are toggled.
        foreach (Transform w in weaponMount)
        {
            if (w.gameObject.name == "missilelauncher")
            {
                w.gameObject.SetActive((weapons & HarasserWeapons.Missile) != 0);
            }
        }
        // Marking every mover as a mine layer makes any already initialized mover pick a new lane.
        if ((weapons & HarasserWeapons.Mines) != 0)
        {
            mineLayer.SetActive(true);
            foreach (HarasserMovement hM in enemyObject.GetComponents<HarasserMovement>())
            {
                hM.IsMineLayer = true;
            }
        }
        else
        {
            mineLayer.SetActive(false);
        }
    }
}
