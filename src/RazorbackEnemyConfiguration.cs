/*
 * Enemy configuration with a flag that RazorbackPartManager reads to skip the spawn animation.
 */
using UnityEngine;

public class RazorbackEnemyConfiguration : EnemyConfiguration
{
    public bool skipSpawnAnimation;
} // class
