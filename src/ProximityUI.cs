/*
 * Runs a radar-style proximity display. On each spawn event from WaveHandler or TrafficHandler it
 * creates an icon under this transform and hands it the vehicle, and each icon then places itself
 * using the current RangeFinder. A RangeFinder pairs a world range with a background object and an
 * icon scale, and changing RangeFinderIndex swaps which one is shown. Handlers are attached in
 * OnEnable and removed in OnDisable, so a disabled display creates no icons.
 */
using UnityEngine;
using UnityEngine.UI;

using Random = UnityEngine.Random;

[System.Serializable]
public class RangeFinder
{
    /// <summary>
    /// The local radius that the edge of any range maps to.
    /// </summary>
    private const float RANGEFINDER_LOCAL_MAX_DIST = 50f;

    public GameObject background;
    public float range;
    public float iconScale = 1f;

    [HideInInspector] public float worldToLocalScale;

    public void Init()
    {
        // Scale from world units to display units: a range of 200 gives 0.25, so a vehicle 100
        // units away is drawn 25 units from the centre. The range must be non-zero.
        worldToLocalScale = RANGEFINDER_LOCAL_MAX_DIST / range;
    }
}

public class ProximityUI : MonoBehaviour
{
    public RangeFinder[] rangeFinders;
    public Transform playerIndicator;
    public Transform aerialDroneIcon;
    public Transform aerialChainIcon;
    public Transform assassinIcon;
    public Transform cycleIcon;
    public Transform hoverIcon;
    public Transform harasserIcon;
    public Transform quadIcon;
    public Transform mantaIcon;
    public Transform trafficIcon;
    public Transform bossIcon;

    /// <summary>
    /// Starts at the second range finder, so the array needs at least two entries.
    /// </summary>
    private int rangeFinderIndex = 1;

    public int RangeFinderIndex
    {
        get => rangeFinderIndex;

        set
        {
            // Hides the outgoing background before the index changes. The new value wraps, so with
            // three finders setting 3 selects 0. The player indicator is then rescaled to the new
            // icon scale.
            rangeFinders[rangeFinderIndex].background.SetActive(false);
            rangeFinderIndex = value % rangeFinders.Length;
            rangeFinders[rangeFinderIndex].background.SetActive(true);
            playerIndicator.localScale = new Vector3(rangeFinders[rangeFinderIndex].iconScale, rangeFinders[rangeFinderIndex].iconScale, rangeFinders[rangeFinderIndex].iconScale);
        }
    }

    public RangeFinder CurrentRangeFinder => rangeFinders[RangeFinderIndex];

    private const string AERIAL_NAME_INDICATOR = "aerial";
    private const string ASSASSIN_NAME_INDICATOR = "assassin";
    private const string CYCLE_NAME_INDICATOR = "cycle";
    private const string HARASSER_NAME_INDICATOR = "harasser";
    private const string QUAD_NAME_INDICATOR = "quad";
    private const string HOVER_NAME_INDICATOR = "hover";
    private const string MANTA_NAME_INDICATOR = "manta";
    private const string BOSS_NAME_INDICATOR = "boss";

    private void OnEnable()
    {
        WaveHandler.enemySpawned += AssignTracker;
        TrafficHandler.vehicleSpawned += AssignTrafficTracker;
    }

    private void OnDisable()
    {
        WaveHandler.enemySpawned -= AssignTracker;
        TrafficHandler.vehicleSpawned -= AssignTrafficTracker;
    }

    private void Start()
    {
        foreach (RangeFinder r in rangeFinders)
        {
            r.Init();
        }
    }

    void AssignTracker(GameObject vehicle)
    {
        Transform enemyIcon = null;
        // Names are lower-cased and tested in this order, so the first matching keyword wins. A
        // vehicle that matches none gets no icon.
        if (vehicle.name.ToLower().Contains(AERIAL_NAME_INDICATOR))
        {
            enemyIcon = aerialDroneIcon;
        }
        else if (vehicle.name.ToLower().Contains(ASSASSIN_NAME_INDICATOR))
        {
            enemyIcon = assassinIcon;
        }
        else if (vehicle.name.ToLower().Contains(CYCLE_NAME_INDICATOR))
        {
            enemyIcon = cycleIcon;
        }
        else if (vehicle.name.ToLower().Contains(HARASSER_NAME_INDICATOR))
        {
            enemyIcon = harasserIcon;
        }
        else if (vehicle.name.ToLower().Contains(QUAD_NAME_INDICATOR))
        {
            enemyIcon = quadIcon;
        }
        else if (vehicle.name.ToLower().Contains(HOVER_NAME_INDICATOR))
        {
            enemyIcon = hoverIcon;
        }
        else if (vehicle.name.ToLower().Contains(MANTA_NAME_INDICATOR))
        {
            enemyIcon = mantaIcon;
        }
        else if (vehicle.name.ToLower().Contains(BOSS_NAME_INDICATOR))
        {
            enemyIcon = bossIcon;
        }

        if(enemyIcon != null)
        {
            TrackedVehicle tracker = Instantiate(enemyIcon, transform).GetComponent<TrackedVehicle>();
            tracker.Assign(vehicle, this);
        }
    }

    public void IncrementRangeFinder()
    {
        RangeFinderIndex++;
    }

    private void AssignTrafficTracker(GameObject vehicle, float pathDistance, bool newVehicle)
    {
        // Only newly spawned traffic gets an icon, and other calls are ignored.
        if (newVehicle)
        {
            TrackedVehicle tracker = Instantiate(trafficIcon, transform).GetComponent<TrackedVehicle>();
            tracker.Assign(vehicle, this, true);
        }
    }
}
