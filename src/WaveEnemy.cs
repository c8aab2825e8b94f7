/*
 * Configuration for one enemy type: what to instantiate, how far ahead and at what offset to place
 * it, its strength cost, and its pick weight per wave.
 */
using UnityEngine;

public class WaveEnemy : MonoBehaviour
{
    [Tooltip("The variant of the unit to spawn. This is used by the prefab determine what internal settings to apply.")]
    public string variant;
    [Tooltip("The movement pattern of the unit to spawn. This is used by some movement controllers to determine variations in unit movement.")]
    public string pattern;
    [Tooltip("Used to determine how far down the road the unit spawns relative to the player.")]
    public float spawnDistanceMin;
    [Tooltip("Used to determine how far down the road the unit spawns relative to the player.")]
    public float spawnDistanceMax;
    [Tooltip("For setting up a spawn that is offset from its path follower.")]
    public Vector3 spawnOffset;
    [Tooltip("If true there is a 50/50 chance that the offset is flipped in the X direction.")]
    public bool flippableOffset;
    [Tooltip("A priority pick takes first priority in enemy select. Used for new enemy types you want introduced early in the wave.")]
    public bool priority = false;
    [Tooltip("Relative chances by wave that this enemy is picked among the list of other enemy options.")]
    public int[] waveWeights;
    [Tooltip("The unit prefab.")]
    public Transform prefab;

    [Tooltip("The strength of this enemy. Used to determine how many can appear in a group.")]
    public float strength = 1;


    /// <summary>
    /// Keeps the configured priority, which EnemyGroup clears on this component after the enemy's
    /// first successful spawn.
    /// </summary>
    public bool StartPriority { get; private set; } = false;



    void Start()
    {
        StartPriority = priority;
    }

}
