using UnityEngine;
using UnityEngine.Events;

public class Sign : MonoBehaviour {
    // the width of the texture sheet used by the signage in # of signs
    public int signSheetWidth = 8;

    // the point on the RoadSide object this sign should be placed at if its mount type is set to Side
    public Transform sidePoint;
    
    // the point on the RoadSide object this sign should be placed at if its mount type is set to Bottom
    public Transform bottomPoint;

    // the point on the RoadSide object this sign should be placed at if its mount type is set to Center
    public Transform centerPoint;

    // the MeshRenderer component for this sign
    public MeshRenderer signRenderer;

    // the minimum value of a randomized weak color used in the building signage
    [Range(0f, 1f)]
    public float weakColorMin = 0f;

    // the minimum value of a randomized strong color used in the building signage
    [Range(0f, 1f)]
    public float strongColorMin = 0.65f;

    // the maximum value of a randomized strong color used in the building signage
    [Range(0f, 1f)]
    public float strongColorMax = 1f;

    // used for debugging: continues to "respawn" the sign when it moves passed the despawn distance
    [Tooltip("Used for debugging when the sign is not placed by a building signage placer.")]
    public bool randomizeOnEnable = false;
    
    // event that's triggered when a sign is placed on a roadside
    public UnityEvent onPlaced;

    // a MaterialPropertyBlock used for supplying the base map texture sheet offsets and the color
    private MaterialPropertyBlock propBlock;

    private bool initialized = false;

    // this value is based on DistanceOnPath when this sign respawns
    public float PathDistance { get; set; }
    
    // value used to determine at what distance from the player the sign becomes inactive
    public float DespawnDistance { get; set; }

    private void Init() {
        propBlock = new MaterialPropertyBlock();
        initialized = true;
    }

    private void OnEnable() {
        // Subscribing in OnEnable and unsubscribing in OnDisable means a hidden sign misses path
        // shifts, so whoever reactivates it has to reset PathDistance.
        Follower.pathUpdated += UpdatePathDistance;
        
        if (randomizeOnEnable) ApplySignageVariation();
    }

    private void OnDisable() {
        Follower.pathUpdated -= UpdatePathDistance;
    }

    private void Awake() {
        if (!initialized) Init();
    }

    private void Update() {
        // Once the player has travelled more than DespawnDistance past this sign's path distance,
        // the sign hides itself; PathDistance is shifted by pathUpdated events so both values stay
        // in the same path space.
        if (PathDistance + DespawnDistance < Player.DistanceOnPath) {
            gameObject.SetActive(false);
        }

        // A hidden sign is detached so it no longer moves with the roadside object it was mounted
        // on.
        if (!gameObject.activeInHierarchy && transform.parent != null) {
            transform.parent = null;
        }
    }

    // this function randomizes the offsets of the base map texture being shown on the sign
    // also randomlies the color of the sign's emission
    public void ApplySignageVariation() {
        // Init is also called here because this can run on a sign that was never activated, so
        // Awake has not run yet.
        if (!initialized) Init();
        
        // The current block is read first so that property overrides set elsewhere on the renderer
        // are kept.
        signRenderer.GetPropertyBlock(propBlock);
        
        Color emissionCol = GetRandomColor();
        // Picks a whole cell of the sheet; with a width of 8, an index of 3 gives an offset of 3 /
        // 8 = 0.375.
        float oxBase = (float)Random.Range(0, signSheetWidth) / (float)signSheetWidth;
        float oyBase = (float)Random.Range(0, signSheetWidth) / (float)signSheetWidth;
        // The scale shows one cell out of the sheet, for example 0.125 by 0.125 when the width is
        // 8.
        Vector4 mapTiling = new Vector4(1f / signSheetWidth, 1f / signSheetWidth, oxBase, oyBase);
            
        propBlock.SetColor("_EmissionColor", emissionCol);
        propBlock.SetVector("_BaseMap_ST", mapTiling);
        signRenderer.SetPropertyBlock(propBlock);
    }
    
    // returns a random color for the building signage to be used when randomizing
    // one of red, green or blue is picked at random as the strong channel
    private Color GetRandomColor() {
        float rVal = 0f, gVal = 0f, bVal = 0f;
        // Random.Range with ints excludes the upper bound, so the strong channel is 0, 1 or 2.
        int strongChannel = Random.Range(0, 3);

        if (strongChannel == 0) {
            // The strong channel falls in [strongColorMin, strongColorMax] and the other two fall
            // below strongColorMin, so the chosen channel always dominates.
            rVal = Random.Range(strongColorMin, strongColorMax);
            gVal = Random.Range(weakColorMin, strongColorMin);
            bVal = Random.Range(weakColorMin, strongColorMin);
        }
        else if (strongChannel == 1) {
            gVal = Random.Range(strongColorMin, strongColorMax);
            rVal = Random.Range(weakColorMin, strongColorMin);
            bVal = Random.Range(weakColorMin, strongColorMin);
        }
        else {
            bVal = Random.Range(strongColorMin, strongColorMax);
            rVal = Random.Range(weakColorMin, strongColorMin);
            gVal = Random.Range(weakColorMin, strongColorMin);
        }

        return new Color(rVal, gVal, bVal);
    }

    // updates the sign's path distance by an amount based on the follower's update
    private void UpdatePathDistance(float distanceDiff) {
        PathDistance += distanceDiff;
    }
}
