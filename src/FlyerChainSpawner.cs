/*
 * Spawns a chain of flyer drones from a named configuration and wires them to a movement
 * controller on the same object. ConfigureChain does its work only on the first successful call.
 * It looks up the configuration and the controller by name, creates one shared first target, and
 * instantiates unitCount drones as children with staggered start distances and offsets. Each unit
 * then gets its controller, target, chain position and fire control setup. Later calls return an
 * empty array. Update destroys the spawner once it is configured and all its children are gone.
 */
using UnityEngine;

[System.Serializable]
public class FlyerChainConfiguration
{
    public string configurationName;
    public string variantName;
    public int unitCount;
    public Vector3 unitSpacing;
}

public class FlyerChainSpawner : MonoBehaviour
{
    public Transform dronePrefab;
    public FlyerChainConfiguration[] configurations;

    private FlyerMovementControl[] moveControllers;
    private bool configured = false;
    private bool initialized = false;

    /// <summary>
    /// Done on the first ConfigureChain call rather than in a Unity message, so the controller list
    /// is ready whenever that call comes.
    /// </summary>
    private void Init()
    {
        initialized = true;
        moveControllers = GetComponents<FlyerMovementControl>();
    }

    void Update()
    {
        // Units are parented here, so the spawner lives as long as any unit does; before
        // configuration it stays even with no children.
        if (configured && transform.childCount < 1)
            Destroy(gameObject);
    }

    public GameObject[] ConfigureChain(string configuration, string movePattern,
        float startDistance, Vector3 spawnOffset, bool awardsPoints)
    {
        if (!initialized) Init();
        if (!configured)
        {
            var configData = GetConfiguration(configuration);
            if (configData == null)
            {
                Debug.LogError("FlyerChainSpawner configuration not found. (" + configuration + ")");
                // The failure paths return without setting configured, so a later call can still
                // try again.
                return new GameObject[0];
            }

            GameObject[] unitGOs = new GameObject[configData.unitCount];

            var moveController = GetMoveController(movePattern);

            if (moveController == null)
            {
                Debug.LogError("FlyerChainSpawner move controller not found. (" + movePattern + ")");
                return new GameObject[0];
            }

            // Every unit starts on the same target object, so in follow-the-leader mode they all
            // walk the same nextTarget links.
            var targetPoint = new FlyerMoveTarget(moveController.DetermineFirstTargetPoint());
            for (int i = 0; i < configData.unitCount; ++i)
            {
                var unit = Instantiate(dronePrefab, transform);
                // Unit i starts i times spacing.z further along; startDistance 50 and spacing z 4
                // give 50, 54 and 58.
                unit.GetComponent<Follower>().StartDistance = startDistance + (i * configData.unitSpacing.z);

                var partManager = unit.GetComponentInChildren<EnemyPartManager>();
                // The part manager is optional; the prefab must have a Follower, a
                // FlyerDroneMovement and a FlyerFireControl.
                if (partManager != null)
                {
                    partManager.ConfigureByName(configData.variantName, awardsPoints);
                }

                var move = unit.GetComponentInChildren<FlyerDroneMovement>();
                move.MoveController = moveController;
                move.target = targetPoint;
                move.ChainPosition = i;
                // x and y step per unit, while z stays at spawnOffset.z for every unit.
                move.SetLocalPosition(new Vector3(spawnOffset.x + i * configData.unitSpacing.x,
                    spawnOffset.y + i * configData.unitSpacing.y, spawnOffset.z));

                moveController.AddMover(move);

                // The chain index also staggers firing by half a second per unit in
                // FlyerFireControl.
                unit.GetComponentInChildren<FlyerFireControl>().Init(move, i);

                unitGOs[i] = unit.gameObject;
            }
            configured = true;
            return unitGOs;
        }
        return new GameObject[0];
    }

    private FlyerChainConfiguration GetConfiguration(string configName)
    {
        foreach (var conf in configurations)
        {
            if (configName == conf.configurationName)
                return conf;
        }
        return null;
    }

    /// <summary>
    /// Controllers are matched on patternName; the first match wins, and null means none has that
    /// name.
    /// </summary>
    private FlyerMovementControl GetMoveController(string controllerName)
    {
        foreach (var controller in moveControllers)
        {
            if (controllerName == controller.patternName)
                return controller;
        }
        return null;
    }
}
