/*
 * An enemy that is launched or placed in a traffic lane, is pushed toward that lane while
 * dropping, and switches to ripper mode when it touches a ground layer. Ripper mode swaps the drop
 * visual for the slash visual and picks a random target speed. It can also begin right away when
 * startsAsRipper is set. The follower's object is destroyed once forwardDistance falls below
 * -despawnDistance, which is -50 by default.
 */
using System;
using UnityEngine;

public class Ripper : EnemyMovement
{
    public LayerMask groundLayers = 8192;

    public float slashMaxSpeed = 45;
    public float slashMinSpeed = 35;
    public float despawnDistance = 50;
    public float dropForce = 10;
    public GameObject slashObject;
    public GameObject dropObject;
    [Tooltip("If true the projectile doesn't drop first.")]
    public bool startsAsRipper;
    public Transform splashPrefab;

    bool inRipperMode;
    /// <summary>
    /// Lanes are centred on zero: with 3 lanes of width w, lane 1 gives -w, lane 2 gives 0 and lane
    /// 3 gives w.
    /// </summary>
    float LaneOffset { get => (trafficLane - (IncrementalRoadMesh.Lanes + 1) / 2f) * IncrementalRoadMesh.LaneWidth; }
    int trafficLane;

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void Start()
    {
        base.Start();
        if (startsAsRipper)
            EnterRipperMode();
    }

    protected override void Update()
    {
        base.Update();
        if (forwardDistance < -despawnDistance)
            Destroy(follower.gameObject);
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        if (!inRipperMode)
            rb.AddForce(GetLateralForceDirection());
    }

    public void Launch(float launchSpeed, Vector3 launchVelocity, float startDistance, int lane)
    {
        trafficLane = lane;
        follower.StartDistance = startDistance;
        follower.TargetSpeed = launchSpeed;
        rb.AddForce(launchVelocity, ForceMode.Impulse);
    }

    public void Place(float startDistance, int lane)
    {
        trafficLane = lane;
        transform.localPosition = new Vector3(LaneOffset, transform.localPosition.y, transform.localPosition.z);
        follower.StartDistance = startDistance;
    }

    void OnCollisionEnter(Collision collision)
    {
        // OR-ing in the layer bit leaves the mask unchanged only when that layer is already part
        // of groundLayers.
        if (!inRipperMode && (groundLayers | (1 << collision.gameObject.layer)) == groundLayers)
        {
            if (splashPrefab != null)
                Instantiate(splashPrefab, collision.contacts[0].point, follower.transform.rotation);

            EnterRipperMode();
        }
    }

    void EnterRipperMode()
    {
        inRipperMode = true;

        if (slashObject != null)
        {
            slashObject.SetActive(true);
            // dropObject is only hidden when slashObject is set.
            dropObject.SetActive(false);
        }

        // The target speed is drawn between slashMinSpeed and slashMaxSpeed, 35 to 45 by default.
        follower.TargetSpeed = UnityEngine.Random.Range(slashMinSpeed, slashMaxSpeed);
    }

    Vector3 GetLateralForceDirection()
    {
        float relativeLaneOffset = LaneOffset - transform.localPosition.x;
        // The offset is clamped to the range -1 to 1: an offset of 3.5 becomes 1, while 0.4 passes
        // through unchanged.
        if (Mathf.Abs(relativeLaneOffset) > 1)
        {
            relativeLaneOffset = relativeLaneOffset > 0 ? 1 : -1;
        }

        return CalculateLateralForce(relativeLaneOffset, inRipperMode ? 0 : -dropForce);
    }
}
