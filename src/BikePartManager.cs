/*
 * Applies a named BikeConfiguration to a bike. After the base configuration runs, it may skip the
 * spawn animation, then switches armor, body parts and weapons on or off and sets the point value.
 * Part indices are 1-based, with 0 meaning no part from that group.
 */
using UnityEngine;

public class BikePartManager : EnemyPartManager
{
    public Transform bodies;
    public Transform fronts;
    public Transform rears;
    public Transform tops;
    
    public Transform weaponContainer; // The part that all weapons live as children of
    
    public GameObject weakPoint;

    public EnemyBikeAnimationController animationController;

    public override void ConfigureByName(string name, bool awardsPoints)
    {
        base.ConfigureByName(name, awardsPoints);

        // The first component whose configName matches is applied and the method returns; with no
        // match, only the base configuration runs.
        var configs = GetComponents<BikeConfiguration>();

        foreach (var config in configs)
        {
            if (config.configName == name)
            {
                if (config.skipSpawnAnimation)
                {
                    animationController.ExitSpawnAnim();
                }
                AssignArmor(config.shellArmor, config.extraArmor);
                AssignParts(config.body, config.front, config.rear, config.top);
                AssignWeapons(config.weapons);
                // Bikes that should not award points get a value of 0.
                pointValue = awardsPoints ? config.pointValue : 0;
                return;
            }
        }
    }

    private void AssignParts(int body, int front, int rear, int top)
    {
        // The weak point is shown only when no body part is chosen (body 0).
        if (body > 0)
        {
            weakPoint.SetActive(false);
        }
        else
        {
            weakPoint.SetActive(true);
        }
        
        for (var i = 0; i < bodies.childCount; i++)
        {
            // The child index is one less than the part number: body 2 activates child 1 and hides
            // the rest, while 0 hides them all.
            bodies.GetChild(i).gameObject.SetActive(i == body - 1);

            if (i == body - 1)
            {
                // Make sure to reset its hit points since we might have destroyed it last iteration
                bodies.GetChild(i).GetComponent<Breakable>().ResetHitPoints();
            }
        }
        
        for (var i = 0; i < fronts.childCount; i++)
        {
            fronts.GetChild(i).gameObject.SetActive(i == front - 1);
        }
        
        for (var i = 0; i < rears.childCount; i++)
        {
            rears.GetChild(i).gameObject.SetActive(i == rear - 1);
        }
        
        for (var i = 0; i < tops.childCount; i++)
        {
            tops.GetChild(i).gameObject.SetActive(i == top - 1);
        }
    }

    private void AssignWeapons(BikeWeapons weapons)
    {
        // Weapons are matched by exact child name, and any other children keep their current
        // state. The flags combine, so TwinGuns | Missile (5) turns TwinGun and Missile on and
        // Roller off.
        foreach (Transform weapon in weaponContainer)
        {
            if (weapon.gameObject.name == "TwinGun")
            {
                weapon.gameObject.SetActive((weapons & BikeWeapons.TwinGuns) != BikeWeapons.Nothing);
            }
            else if (weapon.gameObject.name == "Roller")
            {
                weapon.gameObject.SetActive((weapons & BikeWeapons.Roller) != BikeWeapons.Nothing);
            }
            else if (weapon.gameObject.name == "Missile")
            {
                weapon.gameObject.SetActive((weapons & BikeWeapons.Missile) != BikeWeapons.Nothing);
            }
        }
    }
    
    private void AssignArmor(bool shell, bool extra)
    {
        // Armor pieces are recognized by name substrings. Enabled pieces get their hit points
        // reset, so previously destroyed pieces come back whole.
        foreach (Transform armor in armors)
        {
            if (armor.name.Contains(FRONT_ARMOR_ID)
                || armor.name.Contains(CENTER_ARMOR_ID)
                || armor.name.Contains(REAR_ARMOR_ID))
            {
                armor.gameObject.SetActive(extra);

                if (extra)
                {
                    armor.GetComponent<Breakable>().ResetHitPoints();
                }
            }
            else if (armor.name.Contains(FRONT_SHELL_ID)
                     || armor.name.Contains(REAR_SHELL_ID))
            {
                armor.gameObject.SetActive(shell);
                
                if (shell)
                {
                    armor.GetComponent<Breakable>().ResetHitPoints();
                }
            }
        }
    }
}
