/*
 * Sets up a flyer's look and weapons from a named FlyerConfiguration on the same object.
 * ConfigureByName runs the base setup, then takes the first configuration whose name matches. From
 * it, it sets whether the fire control uses basic fire, switches weapon and prop child objects on
 * or off by their flags, and sets the point value. Children are matched by exact object name, and
 * children with other names are left as they are.
 */
using UnityEngine;

public class FlyerPartManager : EnemyPartManager
{
    public Transform propsContainer;
    public Transform weaponsContainer;
    public GameObject coreCover;
    public GameObject gunMount;
    public FlyerFireControl fireControl;

    public override void ConfigureByName(string name, bool awardsPoints)
    {
        base.ConfigureByName(name, awardsPoints);

        // If no configuration matches, only the base setup applies and nothing below changes.
        var configs = GetComponents<FlyerConfiguration>();
        foreach (var conf in configs)
        {
            if (conf.configName == name)
            {
                fireControl.UsesBasic = conf.basicFire;
                AssignWeapons(conf.weapons);
                AssignProps(conf.props);
                // The point value is zero when awardsPoints is false.
                pointValue = awardsPoints ? conf.pointValue : 0;
                return;
            }
        }
    }

    private void AssignWeapons(FlyerWeapons weapons)
    {
        // Either gun flag shows the gun mount and hides the core cover; otherwise it is the
        // reverse.
        if ((weapons & FlyerWeapons.TwinGuns) != 0 ||
            (weapons & FlyerWeapons.TripleGuns) != 0)
        {
            coreCover.SetActive(false);
            gunMount.SetActive(true);
        }
        else
        {
            coreCover.SetActive(true);
            gunMount.SetActive(false);
        }

        // Iterating a Transform visits only its direct children; each named weapon is enabled
        // exactly when its flag is set.
        foreach (Transform weapon in weaponsContainer)
        {
            if (weapon.gameObject.name == "TwinGun")
            {
                weapon.gameObject.SetActive((weapons & FlyerWeapons.TwinGuns) != 0);
            }
            else if (weapon.gameObject.name == "TripleGun")
            {
                weapon.gameObject.SetActive((weapons & FlyerWeapons.TripleGuns) != 0);
            }
            else if (weapon.gameObject.name == "Roller")
            {
                weapon.gameObject.SetActive((weapons & FlyerWeapons.Roller) != 0);
            }
            else if (weapon.gameObject.name == "Missile")
            {
                weapon.gameObject.SetActive((weapons & FlyerWeapons.Missile) != 0);
            }
            else if (weapon.gameObject.name == "DoubleMissile")
            {
                weapon.gameObject.SetActive((weapons & FlyerWeapons.DoubleMissile) != 0);
            }
            else if (weapon.gameObject.name == "Laser")
            {
                weapon.gameObject.SetActive((weapons & FlyerWeapons.Laser) != 0);
            }
        }
    }

    private void AssignProps(FlyerProps props)
    {
        // Same scheme for props; these names are lowercase and must match exactly.
        foreach (Transform prop in propsContainer)
        {
            if (prop.gameObject.name == "ears")
            {
                prop.gameObject.SetActive((props & FlyerProps.Ears) != 0);
            }
            else if (prop.gameObject.name == "lower_wings")
            {
                prop.gameObject.SetActive((props & FlyerProps.LowerWings) != 0);
            }
            else if (prop.gameObject.name == "upper_wings")
            {
                prop.gameObject.SetActive((props & FlyerProps.UpperWings) != 0);
            }
            else if (prop.gameObject.name == "turbines_small")
            {
                prop.gameObject.SetActive((props & FlyerProps.SmallTurbine) != 0);
            }
            else if (prop.gameObject.name == "turbines_large")
            {
                prop.gameObject.SetActive((props & FlyerProps.LargeTurbine) != 0);
            }
            else if (prop.gameObject.name == "antenna")
            {
                prop.gameObject.SetActive((props & FlyerProps.Antenna) != 0);
            }
        }
    }
}
