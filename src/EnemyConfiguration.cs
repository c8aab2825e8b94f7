/*
 * Base for named enemy setups, each carrying the score awarded for defeating it.
 */
using UnityEngine;

public abstract class EnemyConfiguration : MonoBehaviour
{
    public string configName;
    [Tooltip("What you score for defeating this configuration.")]
    public int pointValue;
}
