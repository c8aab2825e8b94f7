/*
 * Tracks how far along the path a placed object sits, shifting that distance whenever
 * Follower.pathUpdated reports a change, and deactivates the object once the player is more than
 * DespawnDistance past it.
 */
using UnityEngine;
using UnityEngine.Events;

public class Decor : MonoBehaviour{
    public Transform sidePoint;
    public Transform bottomPoint;
    public Transform centerPoint;
    public float PathDistance{ get; set; }
    public float DespawnDistance{ get; set; }
    public UnityEvent onPlaced;

    private void OnEnable(){
        Follower.pathUpdated += UpdatePathDistance;
    }

    private void OnDisable(){
        Follower.pathUpdated -= UpdatePathDistance;
    }

    void Update(){
        if (PathDistance + DespawnDistance < Player.DistanceOnPath){
            gameObject.SetActive(false);
        }
        // Detaching once inactive frees the mount point, whose child count decides whether it can
        // take a new object.
        if (!gameObject.activeInHierarchy && transform.parent != null){
            transform.parent = null;
        }
    }

    void UpdatePathDistance(float distanceDiff){
        PathDistance += distanceDiff;
    }
}
