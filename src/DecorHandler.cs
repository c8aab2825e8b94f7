/*
 * Each check interval, inside its wave window, this component looks at a box placeAheadDistance
 * along the player's path and attaches objects from its own capped set to empty decor or sign
 * points inside it. Candidates come from GetDecor, which creates new inactive objects until
 * maxAtOnce exist and afterwards only hands back ones that have gone inactive. PlaceSign and
 * PlaceDecor parent the object to its point, which marks the point as occupied, and record its
 * path distance and reuseDistance on the object. After the wave window closes, inactive objects
 * are destroyed one per frame.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places decor objects on open decor points found ahead of the player on the road.
/// Placed decor is kept in a list and reused once it has been deactivated.
/// </summary>
public class DecorHandler : MonoBehaviour{
    public DecorType decorType = DecorType.any;
    [Tooltip("Set to true if you want to see the placement area as it progresses in editor view.")]
    public bool debugVisualizer;
    [Tooltip("If true, runs the sign scripts on the placed object.")]
    public bool signHandler;
    [Tooltip("How far ahead on the road the check box is centered.")]
    public float placeAheadDistance = 1000f;
    [Tooltip("How far behind the player before placed decor is flagged for reuse.")]
    public float reuseDistance = 300f;
    [Tooltip("Determines size of the bounding box that checks for open placement points. Centered on the road place ahead point with the same orientation.")]
    public Vector3 checkBoxHalfExtents;
    [Tooltip("How frequently the script checks for open placement points. Should be large enough that there is not cosiderable overlap.")]
    public float checkInterval = 1f;
    [Tooltip("How many decor objects this script will have out at once.")]
    public int maxAtOnce = 20;
    [Tooltip("The earliest wave on which this decor is placed.")]
    public int earliestWave;
    [Tooltip("The latest wave on which this decor is placed. A value of 0 indicates no upper wave limit.")]
    public int latestWave;

    public PrefabPicks decorOptions;

    /// <summary>
    /// Time after which the next placement check may run.
    /// </summary>
    float nextCheck;
    /// <summary>
    /// Overlap results buffer whose length, maxAtOnce, limits how many points a single check can
    /// see.
    /// </summary>
    Collider[] foundPoints;
    List<GameObject> placedDecor = new List<GameObject>();
    Vector3 placementPoint;
    Quaternion placementRotation;
    LayerMask mask;

    private void Start() {
        // Sized from maxAtOnce as it stands at start; changing maxAtOnce later does not resize the
        // buffer.
        foundPoints = new Collider[maxAtOnce];
        mask = LayerMask.GetMask(new string[] { "DecorPoint" });
    }

    // Update is called once per frame
    void Update(){
        if (Time.time > nextCheck){
            // Waves are compared one-based: CurrentWave + 1 is tested against earliestWave and
            // latestWave, and a latestWave of 0 or less removes the upper bound. Example:
            // earliestWave 3 and latestWave 5 place decor while CurrentWave is 2 through 4.
            if (WaveHandler.CurrentWave + 1 >= earliestWave) {
                if (WaveHandler.CurrentWave + 1 <= latestWave || latestWave <= 0) {
                    nextDecor = GetDecor();
                    if (nextDecor != null) {
                        // Distance is clamped at the path end, so near the end every check lands
                        // on the final point.
                        placementPoint = Player.PlayerPathCreator.path.GetPointAtDistance(Player.DistanceOnPath + placeAheadDistance, PathCreation.EndOfPathInstruction.Stop);
                        placementRotation = Player.PlayerPathCreator.path.GetRotationAtDistance(Player.DistanceOnPath + placeAheadDistance, PathCreation.EndOfPathInstruction.Stop); //World rotation
                        // Adds a 90 degree roll to the path rotation before it orients the check
                        // box.
                        placementRotation.eulerAngles += new Vector3(0f, 0f, 90f);

                        if (debugVisualizer) {
                            VisualizeBox.DrawBox(placementPoint, checkBoxHalfExtents, placementRotation, Color.cyan, checkInterval);
                        }
                        // Only colliders on the DecorPoint layer are found, and trigger colliders
                        // are skipped.
                        int foundCount = Physics.OverlapBoxNonAlloc(placementPoint, checkBoxHalfExtents, foundPoints, placementRotation, mask, QueryTriggerInteraction.Ignore);
                        if (foundCount > 0) {
                            // The buffer is reused between calls, so only the entries filled by
                            // this check are read. Only points with no children are
                            // used.
                            for (int i = 0; i < foundCount; i++) {
                                Collider point = foundPoints[i];
                                if (point != null) {
                                    // Children come from an earlier placement parenting an object
                                    // here; Decor unparents itself when deactivated, which frees
                                    // the point again.
                                    if (point.transform.childCount <= 0) {
                                        if (signHandler) {
                                            signPlacePoint = point.gameObject.GetComponent<SignPoint>();
                                            // A sign point matches when either side accepts any
                                            // type or both name the same type; colliders without a
                                            // SignPoint are skipped.
                                            if (signPlacePoint != null && (decorType == DecorType.any || signPlacePoint.signType == SignType.any || decorType == DecorType.small && signPlacePoint.signType == SignType.small || decorType == DecorType.standard && signPlacePoint.signType == SignType.standard)) {
                                                    PlaceSign(signPlacePoint, nextDecor, Player.DistanceOnPath + placeAheadDistance);
                                                    // A fresh object is fetched after each placement;
                                                    // null means the cap is reached with nothing
                                                    // inactive, so the scan stops.
                                                    nextDecor = GetDecor();
                                                    if (nextDecor == null) {
                                                        break;
                                                    }
                                            }
                                        }
                                        else {
                                            decorPlacePoint = point.gameObject.GetComponent<DecorPoint>();
                                            if (decorPlacePoint != null) {
                                                // Same matching rule as for signs: any on either
                                                // side, or equal types.
                                                if (decorType == DecorType.any || decorPlacePoint.decorType == DecorType.any || decorType == decorPlacePoint.decorType) {
                                                    PlaceDecor(decorPlacePoint, nextDecor, Player.DistanceOnPath + placeAheadDistance);
                                                    nextDecor = GetDecor();
                                                    if (nextDecor == null) {
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The timer only advances inside the wave window, so outside it the wave test
                    // is repeated every frame.
                    nextCheck = Time.time + checkInterval;
                }
            }
        }

        // Once past the last wave, the front of the list is destroyed, one per frame, while it is
        // inactive; an active front object holds up cleanup until it deactivates.
        if (WaveHandler.CurrentWave > latestWave && latestWave > 0 && placedDecor.Count > 0 && !placedDecor[0].activeSelf) {
            toRemove = placedDecor[0];
            placedDecor.RemoveAt(0);
            Destroy(toRemove);
        }
    }

    /// <summary>
    /// Returns an inactive placed decor object, or a new inactive one if the cap hasn't been reached. Null if none are available.
    /// </summary>
    GameObject GetDecor() {
        // At the cap, the first inactive entry in list order is handed back, or null if all are
        // active. Below the cap each call instantiates another object, so one fetched but never
        // placed stays inactive in the list and is handed out again once the cap is reached.
        if (placedDecor.Count >= maxAtOnce) {
            foreach (GameObject placedObject in placedDecor) {
                if (!placedObject.activeSelf) {
                    return placedObject;
                }
            } 
        }
        else {
            newDecor = Instantiate(decorOptions.GetRandomPick());
            placedDecor.Add(newDecor.gameObject);
            // Kept inactive until a placement activates it, so an unused candidate still counts as
            // free when the list is scanned.
            newDecor.gameObject.SetActive(false);
            return newDecor.gameObject;
        }
        return null;
    }

    /// <summary>
    /// Scratch fields reused across calls in place of locals.
    /// </summary>
    SignPoint signPlacePoint;
    DecorPoint decorPlacePoint;
    GameObject nextDecor;
    GameObject toRemove;
    Transform newDecor;
    Sign sign;
    Decor decor;

    void PlaceSign(SignPoint signPoint, GameObject signObj, float distanceOnPath) {
        signObj.SetActive(true);
        // Changing parent keeps world scale, so an object detached from a scaled point can come
        // back with a different local scale; this resets it.
        signObj.transform.localScale = Vector3.one;
        sign = signObj.GetComponent<Sign>();
        sign.PathDistance = distanceOnPath;
        sign.DespawnDistance = reuseDistance;
        sign.onPlaced?.Invoke();
        sign.ApplySignageVariation();
        // Parenting to the point gives it a child, so later checks skip this point while the
        // object stays attached.
        signObj.transform.parent = signPoint.transform;
        signObj.transform.position = signPoint.transform.position;
        signObj.transform.rotation = signPoint.transform.rotation;
        Vector3 pointOffset = Vector3.zero;
        switch (signPoint.mountType) {
            case MountType.bottom:
                pointOffset = sign.bottomPoint.position - signObj.transform.position;
                break;
            case MountType.side:
                pointOffset = sign.sidePoint.position - signObj.transform.position;
                break;
            case MountType.center:
                pointOffset = sign.centerPoint.position - signObj.transform.position;
                break;
        }
        // With rotations matched, shifting by the chosen anchor's offset puts that anchor exactly
        // on the point. Example: a bottom anchor 2 units below the origin gives an offset of
        // (0,-2,0), so the object moves up 2 and the anchor sits on the point. A mount type not in
        // the switch leaves the origin on the point.
        signObj.transform.position -= pointOffset;
    }

    void PlaceDecor(DecorPoint decorPoint, GameObject decorObj, float distanceOnPath) {
        decorObj.SetActive(true);
        decorObj.transform.localScale = Vector3.one;
        decor = decorObj.GetComponent<Decor>();
        // Decor.Update compares this plus DespawnDistance against the player's path distance to
        // decide when to deactivate the object.
        decor.PathDistance = distanceOnPath;
        decor.DespawnDistance = reuseDistance;
        decor.onPlaced?.Invoke();
        decorObj.transform.parent = decorPoint.transform;
        decorObj.transform.position = decorPoint.transform.position;
        decorObj.transform.rotation = decorPoint.transform.rotation;
        Vector3 pointOffset = Vector3.zero;
        switch (decorPoint.mountType) {
            case MountType.bottom:
                pointOffset = decor.bottomPoint.position - decorObj.transform.position;
                break;
            case MountType.side:
                pointOffset = decor.sidePoint.position - decorObj.transform.position;
                break;
            case MountType.center:
                pointOffset = decor.centerPoint.position - decorObj.transform.position;
                break;
        }
        decorObj.transform.position -= pointOffset;
    }
}
