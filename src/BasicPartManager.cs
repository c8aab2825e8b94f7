/*
 * After the base setup runs, copies the point value from the first EnemyConfiguration on this
 * object whose configName matches, or zero when points are off; with no match, the value is left
 * unchanged.
 */
using UnityEngine;

public class BasicPartManager : EnemyPartManager
{
    public override void ConfigureByName(string name, bool awardsPoints)
    {
        base.ConfigureByName(name, awardsPoints);
        EnemyConfiguration[] configs = GetComponents<EnemyConfiguration>();
        foreach (EnemyConfiguration ec in configs)
        {
            if (ec.configName == name)
            {
                pointValue = (awardsPoints) ? ec.pointValue : 0;
                return;
            }
        }
    }
}
