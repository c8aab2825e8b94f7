/*
 * Holds named drone chain configurations, each with a unit count, per-unit spacing, a variant name
 * and a fixed joint flag, alongside a drone prefab and spring settings.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

[Serializable]
public class DroneChainConfiguration
{
    public string configurationName;
    public string variantName;
    public int unitCount;
    public Vector3 unitSpacing;
    public bool fixedJoint;
}

public class DroneChainSpawner : MonoBehaviour
{
    public Transform dronePrefab;
    public float springiness = 100f;
    public float springDampening = 0.2f;
    public DroneChainConfiguration[] configurations;

    public void ConfigureChain(string configuration)
    {

    }

    private DroneChainConfiguration GetConfiguration(string configName)
    {
        // Linear search by exact name: the first match is returned, and null when none matches.
        foreach (var conf in configurations)
        {
            if (configName == conf.configurationName)
                return conf;
        }
        return null;
    }
}
