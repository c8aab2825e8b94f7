/*
 * Configures a Razorback by name. After the base configuration, the first matching
 * RazorbackEnemyConfiguration may skip the spawn animation and sets the point value, which is zero
 * when points are not awarded.
 */
using UnityEngine;

public class RazorbackPartManager : EnemyPartManager
{
    public RazorbackAnimationController animationController;

    public override void ConfigureByName(string name, bool awardsPoints)
    {
        base.ConfigureByName(name, awardsPoints);
        RazorbackEnemyConfiguration[] configs = GetComponents<RazorbackEnemyConfiguration>();
        foreach (RazorbackEnemyConfiguration c in configs)
        {
            if (c.configName == name)
            {
                if (c.skipSpawnAnimation)
                {
                    // Ends spawning at once, which also enters phase 1.
                    animationController.ExitSpawnAnim();
                }
                pointValue = awardsPoints ? c.pointValue : 0;
                return;
            }
        }
    }
}
