/*
 * Repeatedly places roadside objects along the player's path. Each batch is either one random
 * prefab or every prefab in a row groupingSpacing apart, placed when the next distance comes
 * within spawnAheadDistance. Objects live in a pool capped at maxObjects; once it is full, the
 * oldest object is moved to the new spot instead of creating a new one. WaveHandler events pause
 * and resume spawning by the earliestWave..latestWave window, and Follower path updates shift the
 * stored distances.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using PathCreation;

public class RoadsideRepeatedPlacement : MonoBehaviour
{
    /// <summary>
    /// While paused, the pool is hidden once the player is this far past the last batch.
    /// </summary>
    private const float DELAY_HIDE_DISTANCE = 1000f;

    [Tooltip("The objects to place.")]
    public GameObject[] prefabs;

    [Tooltip("If true the prefabs in the list are selected at random to be placed. If false all are placed in grouped order.")]
    public bool randomizePlacement;

    [Tooltip("If true the prefabs will be instantiated on awake instead of first placement.")]
    public bool preload = false;

    [Tooltip("How far down the road (in m) the first object is placed.")]
    public float startDistance;

    [Tooltip("How far apart to place each grouping.")]
    public float spacing;

    [Tooltip("Space between each prefab in a group.")]
    public float groupingSpacing;

    [Tooltip("Random range for each spacing placement.")]
    public float spacingRandomizationDistance;
    
    [Tooltip("Maximum number of objects to spawn. Must be multiple of prefab count.")]
    public int maxObjects;

    [Tooltip("How far ahead of the player to place objects.")]
    public float spawnAheadDistance;

    [Tooltip("Where the object is placed relative to the position along the path.")]
    public Vector3 relativePlacementPosition;
    public Vector3 relativePlacementRandomization;

    [Tooltip("If true the objects are oriented to the world up direction rather than the roads.")]
    public bool useWorldUp;

    public bool parentToPlacer = true;

    public bool flipped = false;

    [Tooltip("If true, will put a script on the object to notify this object pool when the object is removed.")]
    public bool trackRemoval = false;

    public UnityEvent onPlacementFinish;

    [Header("Wave Specific Placement")]
    [Tooltip("The earliest wave on which these objects will appear.")]
    public int earliestWave = 0;
    [Tooltip("The last wave on which these objects will appear. 0 indicates no last wave limit.")]
    public int latestWave = 0;

    /// <summary>
    /// Ordered oldest first. Reuse takes index 0 and appends it at the end, so objects recycle in
    /// turn.
    /// </summary>
    private List<GameObject> objectPool = new List<GameObject>();
    private float nextPlaceDistance;
    /// <summary>
    /// Path distance of the last batch, used by both hide checks.
    /// </summary>
    private float currentPlacementDistance;
    protected bool delaying;
    /// <summary>
    /// The lead the next placement had over the player when spawning paused.
    /// </summary>
    private float aheadDistAfterDelay;

    private void Awake()
    {
        // Fills the pool with maxObjects inactive objects. Because the pool is then full, every
        // placement reuses these objects, and the prefab chosen in Update does not decide which
        // object appears.
        if (preload)
        {
            GameObject newObj = null;

            GameObject toCreate = prefabs[0];
            while (objectPool.Count < maxObjects)
            {
                if (prefabs.Length > 1)
                {
                    if (randomizePlacement)
                    {
                        toCreate = prefabs[Random.Range(0, prefabs.Length)];
                    }
                    else
                    {
                        // In order, 3 prefabs and maxObjects 6 give A, B, C, A, B, C.
                        toCreate = prefabs[(objectPool.Count) % prefabs.Length];
                    }
                }
                      
                newObj = Instantiate(toCreate, transform);
                newObj.SetActive(false);
                objectPool.Add(newObj);
            }
        }
    }

    private void Start()
    {
        // Applies the wave window for wave 1 right away.
        nextPlaceDistance = startDistance;
        WaveStarted(1);
    }

    private void OnEnable()
    {
        Follower.pathUpdated += UpdateNextPlaceDistance;
        WaveHandler.waveStarted += WaveStarted;
        WaveHandler.waveEnded += WaveEnded;
    }

    private void OnDisable()
    {
        Follower.pathUpdated -= UpdateNextPlaceDistance;
        WaveHandler.waveStarted -= WaveStarted;
        WaveHandler.waveEnded -= WaveEnded;
    }

    private void Update()
    {
        // The next distance advances by spacing plus optional jitter. For example, spacing 100
        // with randomization 20 gives a step between 80 and 120.
        if (!delaying && nextPlaceDistance <= Player.DistanceOnPath + spawnAheadDistance)
        {
            if (randomizePlacement)
            {
                PlaceNextObject(prefabs[Random.Range(0, prefabs.Length)], nextPlaceDistance);
            }
            else
            {
                for (int i = 0; i < prefabs.Length; ++i)
                {
                    // Grouped mode places every prefab, each groupingSpacing farther along than
                    // the one before.
                    PlaceNextObject(prefabs[i], nextPlaceDistance + i * groupingSpacing);
                }
            }

            currentPlacementDistance = nextPlaceDistance;
            nextPlaceDistance += spacing;
            if (spacingRandomizationDistance > 0)
            {
                nextPlaceDistance += Random.Range(-spacingRandomizationDistance, spacingRandomizationDistance);
            }
            // Fired once per batch.
            onPlacementFinish?.Invoke();
        }
        else if(delaying && Player.DistanceOnPath >= currentPlacementDistance + DELAY_HIDE_DISTANCE)
        {
            // This runs every frame once the condition holds, until spawning resumes.
            foreach(GameObject toCheck in objectPool)
            {
                toCheck.SetActive(false);
            }
        }
    }

    /// <summary>
    /// ResumeSpawning restores this same lead from the player's position at resume time, so
    /// distance driven while paused leaves neither a gap nor a backlog.
    /// </summary>
    public void DelaySpawning()
    {
        delaying = true;
        aheadDistAfterDelay = nextPlaceDistance - Player.DistanceOnPath;
    }

    public void ResumeSpawning()
    {
        delaying = false;
        nextPlaceDistance = Player.DistanceOnPath + aheadDistAfterDelay;
    }

    /// <summary>
    /// Hides the whole pool when the last batch lies within half a group's length of the point
    /// aheadCenterDist ahead of the player. For example, 3 prefabs 10 apart give a window of ±15 m.
    /// </summary>
    public void HideAtDistance(float aheadCenterDist)
    {
        float leniency = (prefabs.Length * groupingSpacing);
        if (currentPlacementDistance >= aheadCenterDist + Player.DistanceOnPath - (leniency / 2) 
            && currentPlacementDistance <= aheadCenterDist + Player.DistanceOnPath + (leniency / 2))
        {
            foreach (GameObject toCheck in objectPool)
            {
                toCheck.SetActive(false);
            }
        }
    }

    public void ObjectRemoved(GameObject removed)
    {
        // Dropping the object frees a pool slot, so a later placement instantiates a new one
        // instead of reusing.
        objectPool.Remove(removed);
    }

    /// <summary>
    /// Mirrors the sideways offset and toggles flipped, which turns later placements 180 degrees
    /// about up. Objects already placed keep their pose.
    /// </summary>
    public void FlipRelativePlacement()
    {
        relativePlacementPosition = new Vector3(-relativePlacementPosition.x, relativePlacementPosition.y, relativePlacementPosition.z);
        flipped = !flipped;
    }

    /// <summary>
    /// Builds a frame from the path at placeDistance: the normal for sideways, Cross(direction,
    /// normal) for the third axis, and direction for along the road. The offset, plus a symmetric
    /// random jitter per axis, is applied in that frame. Roll is the road's roll plus 90, or 0 with
    /// useWorldUp.
    /// </summary>
    private void PlaceNextObject(GameObject toPlace, float placeDistance)
    {
        VertexPath path = Player.PlayerPathCreator.path;
        Vector3 normal = path.GetNormalAtDistance(placeDistance);
        Vector3 direction = path.GetDirectionAtDistance(placeDistance);
        Vector3 cross = Vector3.Cross(direction, normal);
        Vector3 spawnPoint = path.GetPointAtDistance(placeDistance);

        Vector3 parentRot = path.GetRotationAtDistance(placeDistance).eulerAngles;
        Quaternion placeRot = Quaternion.Euler(parentRot.x, parentRot.y, useWorldUp ? 0 : parentRot.z + 90);

        float horzRandomization = Random.Range(-relativePlacementRandomization.x, relativePlacementRandomization.x);
        float vertRandomization = Random.Range(-relativePlacementRandomization.y, relativePlacementRandomization.y);
        float depthRandomization = Random.Range(-relativePlacementRandomization.z, relativePlacementRandomization.z);
        Vector3 placePoint = spawnPoint + normal * (relativePlacementPosition.x + horzRandomization)
            + cross * (relativePlacementPosition.y + vertRandomization)
            + direction * (relativePlacementPosition.z + depthRandomization);

        // At capacity the prefab argument is ignored and the oldest pooled object is moved
        // instead.
        if (objectPool.Count >= maxObjects)
        {
            StartCoroutine(PlaceExisting(placePoint, placeRot));
        }
        else
        {
            // With parentToPlacer off, the object is created at the scene root.
            GameObject newObject = parentToPlacer ? Instantiate(toPlace, placePoint, placeRot, transform) : Instantiate(toPlace, placePoint, placeRot);
            if (flipped)
            {
                newObject.transform.Rotate(Vector3.up, 180);
            }
            objectPool.Add(newObject);
            newObject.GetComponent<OnRoadsidePlacement>()?.onPlaced?.Invoke();
            if (trackRemoval)
            {
                newObject.AddComponent<NotifyRoadsideRemoval>().Placer = this;
            }
        }
    }

    private void UpdateNextPlaceDistance(float distanceDiff)
    {
        nextPlaceDistance += distanceDiff;
        currentPlacementDistance += distanceDiff;
    }

    /// <summary>
    /// Does nothing when both limits are 0. For example, with earliestWave 3 and latestWave 5: wave
    /// 1 pauses, wave 3 resumes, and WaveEnded pauses again at the end of wave 5.
    /// </summary>
    private void WaveStarted(int waveNum)
    {
        if (earliestWave > 0 || latestWave > 0)
        {
            if (delaying)
            {
                if (earliestWave <= waveNum && (latestWave < 1 || waveNum <= latestWave))
                {
                    ResumeSpawning();
                }
            }
            else if ((waveNum > latestWave && latestWave > 0) || waveNum < earliestWave)
            {
                DelaySpawning();
            }
        }
    }

    private void WaveEnded(int waveNum)
    {
        if (!delaying && latestWave > 0 && waveNum >= latestWave)
        {
            DelaySpawning();
        }
    }

    /// <summary>
    /// The object is moved and sent to the back of the pool immediately, but onPlaced fires one
    /// frame later, after the yield.
    /// </summary>
    private IEnumerator PlaceExisting(Vector3 placePoint, Quaternion placeRot)
    {
        GameObject objectToUpdate = objectPool[0];
        objectPool.RemoveAt(0);

        objectToUpdate.SetActive(true);
        objectToUpdate.transform.localPosition = placePoint;
        objectToUpdate.transform.localRotation = placeRot;
        if (flipped)
        {
            objectToUpdate.transform.Rotate(Vector3.up, 180);
        }

        objectPool.Add(objectToUpdate);

        yield return null;

        objectToUpdate.GetComponent<OnRoadsidePlacement>()?.onPlaced?.Invoke();
    }
}
