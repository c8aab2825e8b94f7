using UnityEngine;

/*
 * A mechanic to launch harpoons at the player. When hit the player falls slower from the sky.
 */
public class HarpoonDeployer : MonoBehaviour
{
    public const float CENTRAL_HARPOON_DIST = 4.0f;
    public float harpoonFireRate = 0.4f;         // the rate at which additional harpoons can be launched in the launch sequencce
    public float linkedHarpoonFireRate = 0.6f;      // fire rate of linked harpoons
    public float harpoonFireRateVariance = 0.1f;  // variance in fire rate
    public Transform harpoonPrefab;             // container for the harpoon and its splash effect
    public Transform harpoonSplash;             // splash particle effect prefab
    public int harpoonsPerVolley = 4;           // the number of harpoons to launch back to back with only angle variation between them
    public float betweenVolleyTime = 1.5f;      // the time in seconds between volleys
    public int harpoonsPerSet = 8;              // the total number of harpoons to launch in this set
    public float angleVariation = 15f;          // up down variation to harpoon angle
    public Vector2 aheadOffsetRange;            // the range of distance ahead of the player where the harpoon will be set to land
    [Tooltip("How near the harpoon horizontal must be to the player to be considered close.")]
    public float nearPlayerHarpoonDistance = 2.0f; // the maximum distance from the player a harpoon can be horizontally
    public bool linkedHarpoons;                 // whether harpoons come down with a chain linking them

    private float nextHarpoonFire;          // the time of the next harpoon launch so they space out
    private int harpoonsFiredThisVolley;    // the number of harpoons launched in the current volley
    private int harpoonsFiredThisSet;       // the number of harpoons launched in the current set
    private float harpoonRightMax;          // the maximum right distance a harpoon can be along the road
    private float lastHarpoonX;             // the horizontal positon of the last harpooon
    private bool sameSideHarpoon;
    private TractorBeam lastTractor;


    private void Start()
    {
        // Half the road width, e.g. 4 lanes of width 3 allows harpoons from -6 to 6 across the
        // centre.
        harpoonRightMax = IncrementalRoadMesh.Lanes * IncrementalRoadMesh.LaneWidth / 2.0f;
        // Starting at the set size keeps Update idle until StartNewSet is called.
        harpoonsFiredThisSet = harpoonsPerSet; // do not fire straight away
    }

    private void Update()
    {
        if (harpoonsFiredThisSet < harpoonsPerSet && Time.time >= nextHarpoonFire)
        {
            HarpoonLaunch();
        }
    }


    public void StartNewSet()
    {
        harpoonsFiredThisVolley = 0;
        harpoonsFiredThisSet = 0;
    }

    /**
     * Returns true if this was the last harpoon in the set.
     */
    private bool HarpoonLaunch()
    {
        // Linked harpoons fire more slowly; the variance adds up to plus or minus
        // harpoonFireRateVariance seconds.
        nextHarpoonFire = Time.time + Random.Range(-harpoonFireRateVariance, harpoonFireRateVariance) +
            (linkedHarpoons ? linkedHarpoonFireRate : harpoonFireRate);
        PlaceHarpoon();
        harpoonsFiredThisVolley++;
        harpoonsFiredThisSet++;
        if (harpoonsFiredThisSet >= harpoonsPerSet)
        {
            // Clearing the last tractor at the end of a set or volley stops a chain from linking
            // across the gap.
            lastTractor = null;
            sameSideHarpoon = false;
            return true;
        }
        else if (harpoonsFiredThisVolley >= harpoonsPerVolley)
        {
            lastTractor = null;
            sameSideHarpoon = true;
            harpoonsFiredThisVolley = 0;
            // Overrides the normal spacing so the next volley starts after the longer pause.
            nextHarpoonFire = Time.time + betweenVolleyTime + Random.Range(-harpoonFireRateVariance, harpoonFireRateVariance);
        }
        return false;
    }

    /**
     * Returns the harpoon deployed at the random longitudinal and horizontal across the road.
     */
    private Transform PlaceHarpoon()
    {
        float harpoonDistance = Player.DistanceOnPath;
        harpoonDistance += Random.Range(aheadOffsetRange.x, aheadOffsetRange.y);
        Vector3 line = Player.PlayerPathCreator.path.GetNormalAtDistance(harpoonDistance);
        Vector3 roadCenterPoint = Player.PlayerPathCreator.path.GetPointAtDistance(harpoonDistance);
        Vector3 rotation = Player.PlayerPathCreator.path.GetRotationAtDistance(harpoonDistance).eulerAngles;
        // Random yaw between 0 and 180 degrees; the added 90 degrees on z comes from the road
        // rotation.
        Quaternion harpoonRotation = Quaternion.Euler(rotation.x, Random.Range(0.0f, 180.0f), rotation.z + 90.0f);
        float harpoonRight = Random.Range(-harpoonRightMax, harpoonRightMax);
        // Linked harpoons stay out of the central band beyond CENTRAL_HARPOON_DIST, alternating
        // sides so the chains cross the road.
        if (linkedHarpoons)
        {
            if (lastHarpoonX > CENTRAL_HARPOON_DIST)
            {
                // choose a random harpoon on the other side
                harpoonRight = sameSideHarpoon ? Random.Range(CENTRAL_HARPOON_DIST, harpoonRightMax) : Random.Range(-harpoonRightMax, -CENTRAL_HARPOON_DIST);
                sameSideHarpoon = !sameSideHarpoon;
            }
            else if (lastHarpoonX < -CENTRAL_HARPOON_DIST)
            {
                // choose a random harpoon on the other side
                harpoonRight = sameSideHarpoon ? Random.Range(-harpoonRightMax, -CENTRAL_HARPOON_DIST) : Random.Range(CENTRAL_HARPOON_DIST, harpoonRightMax);
                sameSideHarpoon = !sameSideHarpoon;
            }
            else
            {
                // choose a random side
                if (Random.Range(0.0f, 1.0f) < 0.5f)
                {
                    harpoonRight = Random.Range(-harpoonRightMax, -CENTRAL_HARPOON_DIST);
                }
                else
                {
                    harpoonRight = Random.Range(CENTRAL_HARPOON_DIST, harpoonRightMax);
                }
                sameSideHarpoon = false;
            }
        }
        else if (Mathf.Abs(lastHarpoonX - Player.RoadCenterDistance) < nearPlayerHarpoonDistance)
        {
            // if the last harpoon landed near the player's horizontal this one lands on the opposite side
            if (lastHarpoonX < 0.0f)
            {
                harpoonRight = Random.Range(0.0f, harpoonRightMax);
            }
            else
            {
                harpoonRight = Random.Range(-harpoonRightMax, 0.0f);
            }
        }
        else
        {
            // this harpoon lands near the player
            harpoonRight = Player.RoadCenterDistance + Random.Range(-nearPlayerHarpoonDistance, nearPlayerHarpoonDistance) / 2.0f;
        }
        // Keeps the near-player target on the road when the player is at its edge.
        harpoonRight = Mathf.Clamp(harpoonRight, -harpoonRightMax, harpoonRightMax);
        Vector3 harpoonTargetPosition = roadCenterPoint + line * harpoonRight;
        // The splash uses a fixed height of -20 below the landing point.
        Vector3 splashPosition = new Vector3(harpoonTargetPosition.x, -20.0f, harpoonTargetPosition.z);
        Transform harpoon = Instantiate(harpoonPrefab, harpoonTargetPosition, harpoonRotation);
        Instantiate(harpoonSplash, splashPosition, harpoonRotation);
        Transform harpoonMesh = harpoon.Find("harpoon");
        harpoonMesh.localEulerAngles = new Vector3(harpoonMesh.localEulerAngles.x +
            Random.Range(-angleVariation, angleVariation), harpoonMesh.localEulerAngles.y, harpoonMesh.localEulerAngles.z);
        // The destroyed mesh copies the tilt so the swap between meshes does not jump.
        harpoon.Find("harpoon_destroyed").localEulerAngles = harpoonMesh.localEulerAngles;
        if (linkedHarpoons)
        {
            GameObject tractor = harpoon.Find("TractorBeam").gameObject;
            TractorBeam tractorScript = tractor.GetComponent<TractorBeam>();
            // connect the harpoon to the last tractor beam
            if (lastTractor != null && lastTractor.sidearm == null)
            {
                if ((lastHarpoonX >= 0.0f && harpoonRight < 0.0f) ||
                    (lastHarpoonX < 0.0f && harpoonRight >= 0.0f))
                {
                    tractorScript.sidearm = lastTractor.transform;
                    tractor.SetActive(true);
                }
            }
            lastTractor = tractorScript;
        }
        lastHarpoonX = harpoonRight;
        return harpoon;
    }
}
