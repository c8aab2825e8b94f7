/*
 * Links a quad's gameplay scripts to its Animator. Animator booleans define the move mode that
 * BasicQuadMovement reads, and the lean it sets is smoothed into the "Lean" parameter. Each frame
 * the head look parameters turn toward a point led ahead of the player's camera rig. FixedUpdate
 * handles the switch from sniper perch to leap and detects landing on the road. Stagger, leap and
 * destruction are started by public methods, and CurrentMoveMode initializes on demand so it works
 * even when read before Awake.
 */
using UnityEngine;
using UnityEngine.Events;

public class QuadAnimationController : MonoBehaviour {
    private const float GROUND_DETECT_DIST = 10f;
    private const float GROUND_DETECT_HEIGHT = 3f;
    private const float GROUND_HIT_DIST = 1f;

    /// <summary>
    /// Order of precedence: Sniper, then Leaping, then Staggered (left or right), then Running.
    /// </summary>
    public QuadMoveMode CurrentMoveMode {
        get {
            if (!initialized) {
                Initialize();
            }
            if (quadAnim.GetBool("SniperMode")) {
                return QuadMoveMode.Sniper;
            } else if (quadAnim.GetBool("Leaping")) {
                return QuadMoveMode.Leaping;
            } else {
                if (quadAnim.GetBool("Staggered")) {
                    if (quadAnim.GetBool("StaggerLeft")) {
                        return QuadMoveMode.StaggerLeft;
                    } else {
                        return QuadMoveMode.StaggerRight;
                    }
                }
                return QuadMoveMode.Running;
            }
        }
    }
    public bool Staggered {
        get {
            return quadAnim.GetBool("Staggered");
        }
    }
    public float Lean {
        get {
            return quadAnim.GetFloat("Lean");
        }
    }
    public float TargetLean {
        get {
            return targetLean;
        } set {
            // Clamped to [-2, 2], and the value is eased toward in Update.
            targetLean = Mathf.Clamp(value, -2, 2f);
        }
    }

    public Follower follower;
    public Rigidbody quadRigidbody;
    public Transform destroyedObject;
    [Header("Sniping Variables")]
    public SniperFireable sniper;
    [Header("Look Variables")]
    public Transform face;
    public Vector3 lookOffset;

    public UnityEvent onExplode;
    public UnityEvent onLeap;
    [Tooltip("How long line of sight must be broken before quad stops tracking movement.")]
    public float breakLOSTimeForRecenter = 0.5f;
    /// <summary>
    /// Starts out past breakLOSTimeForRecenter, so a quad that begins sniping with blocked sight
    /// counts as broken on its first frame.
    /// </summary>
    private float sightBrokenDuration = 20f;
    private bool sightBroken = true;
    private float multiplier = 1.0f;
    public float beamSniperLookMultiplier = 0.5f;

    [Header("Leap Variables")]
    [Tooltip("Leaps from perch when player gets within this distance.")]
    public float leapDistance = 50f;
    public float leapUpForce = 5f;
    public float leapSideForce = 4f;
    public float downForce = 5f;
    private bool initialized;

    [Tooltip("How quickly the drone turns its head towards player in the X direction while not sniping.")]
    public float standardHorizontalLookSpeed = 1.5f;
    [Tooltip("How quickly the drone turns its head towards player in the X direction while sniping.")]
    public float sniperHorizontalLookSpeed = 2.5f;
    [Tooltip("How quickly the drone turns its head towards player in the Y direction.")]
    public float verticalLookSpeed = 10f;
    [Tooltip("How much faster the drone turns its head to recenter when staggered.")]
    public float recenterLookMultiplier = 3f;
    [Tooltip("How much slower the drone turns its head when sniper on cooldown.")]
    public float fireCooldownLookMultiplier = 0.25f;
    [Tooltip("How many frames the drone attempts to lead the target.")]
    public float leadMagnitude = 4f;
    [Tooltip("For how close can be considered 'forward' for the purpose of looking.")]
    public float adjacencyLength = 4f;
    [Tooltip("How long it stumbles after a hit.")]
    [Header("Other")]
    public float stumbleDuration = 1.5f;
    [Tooltip("How quickly the actual lean approaches target lean direction")]
    public float leanSpeed = 3f;

    private bool lept;

    private float normalizedDownForce;
    private float normalizedUpForce;
    private float normalizedSideForce;

    private Animator quadAnim;
    private CouplingSetup coupling;
    private BasicQuadMovement bqm;
    private QuadPartManager qpm;

    private float horizontalLookSpeed;

    /// <summary>
    /// A mask holding only layer 13, used by the landing raycast.
    /// </summary>
    private LayerMask roadLayer = 1 << 13;
    private RaycastHit[] roadHit = new RaycastHit[1];

    private Vector3 lookDirection;
    private Vector3 playerDirection;
    private Vector3 speedOffset;
    private Vector3 lookTarget;
    private float originalDrag;

    private bool exploding;

    private bool leftFootHit;

    private float stumblingUntil;
    private float targetLean;
    private float lookH;
    private float lookV;

    private void Awake() {
        if (!initialized) {
            Initialize();
        }
    }

    private void Initialize() {
        quadAnim = GetComponent<Animator>();
        coupling = follower.gameObject.GetComponent<CouplingSetup>();
        bqm = quadRigidbody.GetComponent<BasicQuadMovement>();
        qpm = follower.gameObject.GetComponent<QuadPartManager>();
        initialized = true;
    }

    private void Start() {
        originalDrag = quadRigidbody.drag;
        // The forces are divided by the squared unscaled fixed step and computed once. With a 0.02
        // s step, 5 becomes 12500.
        normalizedDownForce = downForce / (Time.fixedUnscaledDeltaTime * Time.fixedUnscaledDeltaTime);
        normalizedUpForce = leapUpForce / (Time.fixedUnscaledDeltaTime * Time.fixedUnscaledDeltaTime);
        normalizedSideForce = leapSideForce / (Time.fixedUnscaledDeltaTime * Time.fixedUnscaledDeltaTime);
    }

    private void Update() {
        // Eases the lean by a fraction of the gap each frame, at a rate set by leanSpeed.
        quadAnim.SetFloat("Lean", Mathf.Lerp(Lean, targetLean, Time.deltaTime * leanSpeed));

        // While coupled, the speed of the spawner it rides on stands in for its own when computing
        // the lead.
        float tempSpeed = follower.speed;
        if (coupling != null && coupling.Coupled) {
            tempSpeed = coupling.CoupledSpawner.follower.speed;
        }

        // Leads the aim point along the rig's z by the speed gap. Player 30, quad 20, dt 0.02 and
        // lead 4 give 0.8 units.
        speedOffset = new Vector3(0f, 0f, (Player.Follower.speed - tempSpeed) * Time.deltaTime * leadMagnitude);
        lookTarget = Player.CameraRig.transform.TransformPoint(lookOffset + speedOffset);
        horizontalLookSpeed = CurrentMoveMode == QuadMoveMode.Sniper ? sniperHorizontalLookSpeed : standardHorizontalLookSpeed;
        lookDirection   = (lookTarget - face.position).normalized;
        playerDirection = (Player.CameraRig.transform.position - face.position).normalized;
        
        // H and V project the look direction onto the face's right and up axes and drive the look
        // parameters.
        float H = Vector3.Dot(lookDirection, face.right);
        float V = Vector3.Dot(lookDirection, face.up);

        float currentH          = lookH;
        float currentV          = lookV;
        if (CurrentMoveMode == QuadMoveMode.Sniper && sniper.SightBlocked) {
            sightBrokenDuration += Time.deltaTime;
            if (sightBrokenDuration >= breakLOSTimeForRecenter) {
                sightBroken = true;
            }
        } else {
            sightBrokenDuration = 0f;
            sightBroken = false;
        }
        // When staggered, leaping or dying, the head moves toward center faster and clamps at 0 so
        // it never overshoots. multiplier keeps its last value in this branch.
        if (quadAnim.GetBool("Staggered") || quadAnim.GetBool("Leaping") || quadAnim.GetBool("Dying")) {
            if (currentH > 0f) {
                currentH -= Time.deltaTime * horizontalLookSpeed * recenterLookMultiplier;
                if (currentH < 0f) {
                    currentH = 0f;
                }
            } else if (currentH < 0f) {
                currentH += Time.deltaTime * horizontalLookSpeed * recenterLookMultiplier;
                if (currentH > 0f) {
                    currentH = 0f;
                }
            }
            if (currentV > 0f) {
                currentV -= Time.deltaTime * verticalLookSpeed * recenterLookMultiplier;
                if (currentV < 0f) {
                    currentV = 0f;
                }
            } else if (currentV < 0f) {
                currentV += Time.deltaTime * verticalLookSpeed * recenterLookMultiplier;
                if (currentV > 0f) {
                    currentV = 0f;
                }
            }
            // The stagger ends here once stumbleDuration has passed.
            if (quadAnim.GetBool("Staggered") && Time.time >= stumblingUntil) {
                EndStagger();
            }
        } else {
            multiplier = 1.0f;
            // multiplier scales only the values sent to the animator; the stored lookH and lookV
            // stay unscaled.
            if (qpm.UsesBeam && CurrentMoveMode == QuadMoveMode.Sniper) {
                multiplier = beamSniperLookMultiplier;
            } else if (sightBroken || sniper.FireCooldown) {
                multiplier = fireCooldownLookMultiplier;

            }
            float sideDot = Vector3.Dot(playerDirection, transform.right);
            // If the head points to one side while the player is on the other, relative to the
            // body, it swings at full speed instead of following H.
            if (currentH < 0f && sideDot > 0) {
                currentH += Time.deltaTime * horizontalLookSpeed;
                if (currentH > 1f) {
                    currentH = 1f;
                }
            } else if (currentH > 0f && sideDot < 0) {
                currentH -= Time.deltaTime * horizontalLookSpeed;
                if (currentH < -1f) {
                    currentH = -1f;
                }
            } else {
                currentH += H * Time.deltaTime * horizontalLookSpeed;
            }
            currentV += V * Time.deltaTime * verticalLookSpeed;
            currentH = Mathf.Clamp(currentH, -1f, 1f);
            currentV = Mathf.Clamp(currentV, -1f, 1f);
        }

        lookH = currentH;
        lookV = currentV;
        quadAnim.SetFloat("LookRight", currentH * multiplier);
        quadAnim.SetFloat("LookUp", currentV * multiplier);
    }

    private void FixedUpdate () {
        if (CurrentMoveMode == QuadMoveMode.Sniper) {
            if (coupling != null && coupling.Coupled) {
                // When the player comes within leapDistance behind on the path, a coupled quad
                // decouples once and drops its coupling reference. An uncoupled quad switches the
                // animator from sniper to leaping.
                if (coupling.CoupledSpawner.follower.DistanceOnPath - Player.DistanceOnPath < leapDistance) {
                    coupling.TriggerDecouple();
                    coupling = null;
                }
            } else {
                if (follower.DistanceOnPath - Player.DistanceOnPath < leapDistance) {
                    quadAnim.SetBool("Leaping", true);
                    quadAnim.SetBool("SniperMode", false);
                }
            }
        } else if (CurrentMoveMode == QuadMoveMode.Leaping && lept){
            // Casts down from 3 units above the quad for up to 10 units.
            int numberOfHits = Physics.RaycastNonAlloc(transform.position + transform.up * GROUND_DETECT_HEIGHT, -transform.up, roadHit, GROUND_DETECT_DIST, roadLayer, QueryTriggerInteraction.Ignore);
            if (numberOfHits > 0) {
                float distance = roadHit[0].distance;
                Transform hit = roadHit[0].transform;
                // Landing needs a hit within 4 units whose name, in lower case, lacks "overpass".
                // It restores drag, turns gravity off and clears Leaping.
                if (distance <= 4f && !hit.name.ToLower().Contains("overpass")) {
                    quadRigidbody.useGravity = false;
                    quadRigidbody.drag = originalDrag;
                    quadAnim.SetBool("Leaping", false);
                    lept = false;
                }
            } else {
                // With no road below, an extra downward force speeds the fall.
                quadRigidbody.AddForce(Vector3.down * normalizedDownForce);
            }
        }
    }

    /// <summary>
    /// Makes the body dynamic with gravity and no drag, then applies the up impulse; the landing
    /// code in FixedUpdate later restores drag and turns gravity off.
    /// </summary>
    public void Leap() {
        lept = true;
        quadRigidbody.isKinematic = false;
        quadRigidbody.useGravity = true;
        quadRigidbody.drag = 0;
        Vector3 upForce = quadRigidbody.transform.up * normalizedUpForce;
        quadRigidbody.AddForce(upForce, ForceMode.Impulse);
        onLeap?.Invoke();
    }

    public void HittingLeftFoot(bool leftFoot) {
        leftFootHit = leftFoot;
    }

    /// <summary>
    /// Only hits with positive damage stagger the quad. The side comes from the last value passed
    /// to HittingLeftFoot.
    /// </summary>
    public void Stumble(HitData data) {
        if (data.hitDamage > 0f) {
            quadAnim.SetBool("StaggerLeft", leftFootHit);
            quadAnim.SetBool("Staggered", true);
            stumblingUntil = Time.time + stumbleDuration;
        }
    }

    public void EndStagger() {
        quadAnim.SetBool("Staggered", false);
    }

    /// <summary>
    /// A perched or leaping quad explodes at once; otherwise the animator plays the dying state.
    /// </summary>
    public void BeginDestruction() {
        if (quadAnim.GetBool("SniperMode") || quadAnim.GetBool("Leaping")) {
            Explode();
        } else {
            quadAnim.SetBool("Dying", true);
        }
    }

    public void Explode() {
        // The flag makes the debris and the event happen only once, even if Explode is called
        // again.
        if (!exploding) {
            exploding = true;
            Instantiate(destroyedObject, transform.position, transform.rotation);
            onExplode?.Invoke();
        }
    }
}
