/*
 * Applies a named configuration to a hover bike. ConfigureByName runs the base setup, then takes
 * the first HoverBikeConfiguration on the same object whose configName matches. It turns that
 * entry's weapon flags into active roller and mine-layer objects and sets the point value.
 */
using UnityEngine;

public class HoverBikePartManager : EnemyPartManager
{
    public GameObject moveModeContainer;
    public GameObject mineLayer;
    public GameObject mineCap;
    public GameObject rollers;

    HoverBikeMovement[] movers;

    private void Awake()
    {
        movers = moveModeContainer.GetComponents<HoverBikeMovement>();
    }

    public override void ConfigureByName(string name, bool awardsPoints)
    {
        base.ConfigureByName(name, awardsPoints);

        foreach (var c in GetComponents<HoverBikeConfiguration>())
        {
            // The first match wins. With no match, nothing past the base setup changes and
            // pointValue keeps its earlier value.
            if (c.configName == name)
            {
                AssignWeapons(c.weapons);
                pointValue = awardsPoints ? c.pointValue : 0;
                return;
            }
        }
    }

    void AssignWeapons(HoverBikeWeapons weapons)
    {
        // Weapons are tested as bit flags, so rollers and mines can be enabled together.
        rollers.SetActive((weapons & HoverBikeWeapons.Roller) != 0);

        if ((weapons & HoverBikeWeapons.Mines) != 0)
        {
            mineLayer.SetActive(true);
        }
        else
        {
            mineLayer.SetActive(false);
            mineCap.transform.localEulerAngles = new Vector3(mineCap.transform.localEulerAngles.x, 180f, mineCap.transform.localEulerAngles.z);
        }
    }
}
