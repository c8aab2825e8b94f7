/*
 * Places one group of prefabs ahead of the player on demand, spaced along the path with no
 * randomization, and hides the whole pool after duration seconds. Each Place call measures from
 * the player's current path distance. It reuses the oldest pooled object once maxObjects exist,
 * and it returns the pool list.
 */
using System.Collections.Generic;
using UnityEngine;
using PathCreation;

public class RoadsideSinglePlacement : MonoBehaviour
{
    [Tooltip("The objects to place.")]
    public GameObject[] prefabs;

    [Tooltip("How long the objects last after spawned.")]
    public float duration = 180;

    [Tooltip("Space between each prefab in a group.")]
    public float groupingSpacing;

    [Tooltip("Maximum number of objects to spawn. Must be multiple of prefab count.")]
    public int maxObjects;

    [Tooltip("How far ahead of the player to place objects.")]
    public float spawnAheadDistance;

    [Tooltip("Where the object is placed relative to the position along the path.")]
    public Vector3 relativePlacementPosition;

    [Tooltip("If true the objects are oriented to the world up direction rather than the roads.")]
    public bool useWorldUp;

    public bool flipped = false;

    private List<GameObject> objectPool = new List<GameObject>();
    private float removeObjectsAt;
    /// <summary>
    /// True from a Place call until the timed hide; another Place call restarts the timer.
    /// </summary>
    private bool placed;

    private void Update()
    {
        // Hides every pooled object, not only the latest group.
        if (placed && Time.time >= removeObjectsAt)
        {
            foreach (GameObject toCheck in objectPool)
            {
                toCheck.SetActive(false);
            }

            placed = false;
        }
    }
    
    public List<GameObject> Place()
    {
        // For example, a player at 1000 with spawnAheadDistance 50 and grouping 5 gets prefabs at
        // 1050, 1055, and so on.
        float distance = Player.DistanceOnPath + spawnAheadDistance;
        for (int i = 0; i < prefabs.Length; ++i)
        {
            PlaceNextObject(prefabs[i], distance + i * groupingSpacing);
        }
        removeObjectsAt = Time.time + duration;
        placed = true;

        // Returns the live pool list, so callers see its later changes.
        return objectPool;
    }

    /// <summary>
    /// Same as Place with the result discarded; PlaceOnCheckpointRestart calls this.
    /// </summary>
    public void PlaceBlind()
    {
        Place();
    }

    private void PlaceNextObject(GameObject toPlace, float placeDistance)
    {
        VertexPath path = Player.PlayerPathCreator.path;
        Vector3 normal = path.GetNormalAtDistance(placeDistance);
        Vector3 direction = path.GetDirectionAtDistance(placeDistance);
        Vector3 cross = Vector3.Cross(direction, normal);
        Vector3 spawnPoint = path.GetPointAtDistance(placeDistance);

        Vector3 parentRotation = Player.PlayerPathCreator.path.GetRotationAtDistance(placeDistance).eulerAngles;
        Quaternion rot = Quaternion.Euler(parentRotation.x, parentRotation.y, useWorldUp ? 0 : parentRotation.z + 90);

        Vector3 placePoint = spawnPoint + normal * (relativePlacementPosition.x)
            + cross * (relativePlacementPosition.y)
            + direction * (relativePlacementPosition.z);

        // Unlike the repeated placer, reuse here fires onPlaced in the same frame.
        if (objectPool.Count >= maxObjects)
        {
            GameObject objectToUpdate = objectPool[0];
            objectPool.RemoveAt(0);

            objectToUpdate.SetActive(true);
            objectToUpdate.transform.localPosition = placePoint;
            objectToUpdate.transform.localRotation = rot;
            // Flipping turns the object 180 degrees around cross rather than around up.
            if (flipped)
            {
                objectToUpdate.transform.Rotate(cross, 180);
            }

            objectPool.Add(objectToUpdate);

            objectToUpdate.GetComponent<OnRoadsidePlacement>()?.onPlaced?.Invoke();
        }
        else
        {
            GameObject newObject = Instantiate(toPlace, placePoint, rot, transform);
            if (flipped)
            {
                newObject.transform.Rotate(cross, 180);
            }
            objectPool.Add(newObject);
            newObject.GetComponent<OnRoadsidePlacement>()?.onPlaced?.Invoke();
        }
    }
}
