/*
 * Drives a drone's visual facing and reacts to its lifecycle events. Each frame Update turns the
 * child model in one of three ways, chosen by the look mode that SetPlayerLook, SetDownLook and
 * SetForwardLook set: toward a point offset from the player's camera rig, straight down along the
 * follower's track, or back to neutral. Entering a trigger whose object name contains
 * "RollerDropZone" sets IsInDropZone, and leaving one clears it. On destruction it spawns debris
 * prefabs with the drone's combined velocity, then destroys the follower's object. It also passes
 * aim and move pattern notices on to its movement components and its fire control.
 */
using UnityEngine;

public class BasicDroneBehavior : EnemyBehavior
{
    [Tooltip("How quickly the drone turns to look at the player")]
    public float lookSpeed = 30f;
    [Tooltip("The drone looks towards the player. This is how far off center this is.")]
    public Vector3 lookOffset;
    [Tooltip("How quickly the drone looks down. For beam drones.")]
    public float downLookSpeed = 100f;
    public Transform[] destroyedPrefabs;

    private LookMode lookMode;
    private Follower droneFollower;
    private Rigidbody rb;
    private Transform droneModel;
    private EnemyMovement[] movers;
    private FlyerFireControl fireControl;

    public bool IsInDropZone { get; set; }

    public override void Start()
    {
        base.Start();

        rb = GetComponent<Rigidbody>();

        // The first child is taken as the model that Update rotates; the root transform itself is
        // not turned here.
        droneModel = transform.GetChild(0);
        // The Follower may sit on this object or on an ancestor; its speed and transform feed the
        // look targets and the debris velocity.
        droneFollower = GetComponentInParent<Follower>();

        movers = GetComponents<EnemyMovement>();
        fireControl = GetComponentInChildren<FlyerFireControl>();
    }

    void Update()
    {
        // lookMode holds the enum's default value until one of the Set*Look methods runs.
        if (lookMode == LookMode.Player)
        {
            // add forward distance difference to lookOffset
            Vector3 look = new Vector3(0f, 0f,
                Player.Follower.speed - droneFollower.speed);
            // TransformPoint maps the offset from camera-rig space into world space; with player
            // speed 30 and drone speed 25 the aim point sits 5 units further along the rig's z
            // axis than lookOffset alone.
            Quaternion lookRot = Quaternion.LookRotation(Player.CameraRig.transform.TransformPoint(lookOffset + look) - droneModel.position);
            // Lerp clamps its factor, so once deltaTime reaches 1/lookSpeed the model snaps fully
            // onto the target rotation.
            droneModel.rotation = Quaternion.Lerp(droneModel.rotation, lookRot, Time.deltaTime * lookSpeed);
        }
        else if (lookMode == LookMode.Down)
        {
            // Forward is the follower's down direction and up is the follower's forward, so the
            // model faces the ground with its top pointing along the track.
            Quaternion lookRot = Quaternion.LookRotation(-droneFollower.transform.up, droneFollower.transform.forward);
            droneModel.rotation = Quaternion.Lerp(droneModel.rotation, lookRot, Time.deltaTime * downLookSpeed);
        }
        else
        {
            // Forward mode resets the local rotation so the model lines up with its parent.
            droneModel.localRotation = Quaternion.identity;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Matching is by name substring, and overlapping zones share one flag, so leaving any one
        // of them clears it.
        if (other.gameObject.name.Contains("RollerDropZone"))
        {
            IsInDropZone = true;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.name.Contains("RollerDropZone"))
        {
            IsInDropZone = false;
        }
    }

    public override void GotHit(HitData hitData)
    {
        base.GotHit(hitData);
    }

    public override void GotDestroyed()
    {
        // The debris velocity is the rigidbody velocity plus the follower's speed along the
        // follower's forward axis.
        var velo = rb.velocity + droneFollower.speed * droneFollower.transform.forward;
        bool first = true;
        foreach (var prefab in destroyedPrefabs)
        {
            Vector3 fakePos = Vector3.zero;
            // The first piece spawns exactly at the drone; each later one is offset by a random
            // point within one unit. Every prefab needs a Rigidbody, because the next line sets
            // its velocity.
            if (!first) fakePos = Random.insideUnitSphere;
            var go = Instantiate(prefab, transform.position + fakePos, transform.rotation);
            go.GetComponent<Rigidbody>().velocity = velo;
            first = false;
        }

        // Base handling runs after the debris spawns; destroying the follower's object last also
        // removes its children, including this drone when it sits below that object.
        base.GotDestroyed();

        Destroy(droneFollower.transform.gameObject);
    }

    public void AimedAtCheck(bool beingAimedAt)
    {
        // Needs Start to have run first so that movers is filled; the flag goes to every
        // EnemyMovement on this object.
        foreach (var mover in movers)
        {
            mover.BeingAimedAt = beingAimedAt;
        }
    }

    public void MovePatternChanged(MovePattern newPattern)
    {
        // Forwarded to the child fire control, which can reschedule basic fire and informs each of
        // its fireables.
        fireControl.MovePatternChanged(newPattern);
    }

    public void SetPlayerLook()
    {
        lookMode = LookMode.Player;
    }

    public void SetDownLook()
    {
        lookMode = LookMode.Down;
    }

    public void SetForwardLook()
    {
        lookMode = LookMode.Forward;
    }
}
