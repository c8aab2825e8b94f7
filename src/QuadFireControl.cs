/*
 * Drives a quad enemy's weapons each frame. Update picks what may fire from the animation
 * controller's move mode and stagger state, sets animator triggers for ready fireables, and
 * switches the beam on and off. Update only raises triggers; shots leave through FireFireable,
 * which finds fireables by name and passes the first enabled movement component's force.
 * GotDestroyed stops both paths.
 */
using UnityEngine;

public class QuadFireControl : MonoBehaviour
{
    public AimingProjectileFireable basicFire;
    public int missileIndex;
    [Header("Beam Variables")]
    public GameObject beamDeployer;
    public Beam beam;
    public float beamShutoffDelay = 0.5f;

    /// <summary>
    /// Each entry is initialised in Start and polled in Update; the sniper branch reads only the
    /// entry at missileIndex, so that index must be in range.
    /// </summary>
    public Fireable[] controlledFireables = new Fireable[0];

    public bool GotDestroyed { get; set; }

    /// <summary>
    /// Last force read from an enabled EnemyMovement; it keeps its previous value when none is
    /// enabled, and is zero before the first shot.
    /// </summary>
    private Vector3 movementVel = Vector3.zero;

    private QuadAnimationController quadAnim;
    private Animator fireAnim;
    private AudioSource source;
    private EnemyMovement[] movers;

    private float shutOffAt;

    private GameObject beamObject;

    // Start is called before the first frame update
    void Awake()
    {
        source = GetComponent<AudioSource>();
        quadAnim = GetComponentInChildren<QuadAnimationController>();
        fireAnim = GetComponent<Animator>();

        movers = GetComponents<EnemyMovement>();

        // Throws if beam is unassigned; every beam branch in Update goes through beamObject.
        beamObject = beam.gameObject;
    }

    void Start()
    {
        foreach (Fireable f in controlledFireables)
        {
            f.Init(0f);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!GotDestroyed)
        { 
            // Determine if we can fire the cannon at all
            if (quadAnim.CurrentMoveMode != QuadMoveMode.Leaping && quadAnim.CurrentMoveMode != QuadMoveMode.Sniper && !quadAnim.Staggered)
            {
                // Any active fireable with overridesBasic set suppresses the basic cannon, whether
                // or not it is ready.
                bool canShootBasic = true;

                // Iterate throughout controlled projectiles and see if any are enabled and ready to fire
                foreach (Fireable p in controlledFireables)
                {
                    if (p.overridesBasic && p.gameObject.activeInHierarchy)
                    {
                        canShootBasic = false;
                    }
                    if (p.gameObject.activeInHierarchy && p.ReadyToFire())
                    {
                        fireAnim.SetTrigger(p.animationTrigger);
                    }
                }

                if (beamDeployer.activeInHierarchy)
                {
                    canShootBasic = false;
                    // The beam stays on for beamShutoffDelay after aim is lost: with 0.5 and the
                    // aim last in angle at 10.0 s, it turns off on the first out-of-aim frame at
                    // or after 10.5 s.
                    if (basicFire.WithinAimAngle)
                    {
                        shutOffAt = Time.time + beamShutoffDelay;
                        if (!beamObject.activeSelf)
                        {
                            beamObject.SetActive(true);
                        }
                    }
                    else
                    {
                        if (beamObject.activeSelf && Time.time >= shutOffAt)
                        {
                            beamObject.SetActive(false);
                        }
                    }
                }

                if (canShootBasic && basicFire.ReadyToFire())
                {
                    fireAnim.SetTrigger(basicFire.animationTrigger);
                }
            }
            else if (quadAnim.CurrentMoveMode == QuadMoveMode.Sniper)
            {
                // In sniper mode the basic cannon never fires; the beam also needs the camera rig
                // within beam.beamRange of the fire point, and only the fireable at missileIndex
                // is polled.
                if (beamDeployer.activeInHierarchy)
                {
                    if (basicFire.WithinAimAngle && ((Player.CameraRig.transform.position - basicFire.firePoint.position).magnitude <= beam.beamRange))
                    {
                        shutOffAt = Time.time + beamShutoffDelay;
                        if (!beamObject.activeSelf)
                        {
                            beamObject.SetActive(true);
                        }
                    }
                    else
                    {
                        if (beamObject.activeSelf && Time.time >= shutOffAt)
                        {
                            beamObject.SetActive(false);
                        }
                    }
                }

                if (controlledFireables[missileIndex].gameObject.activeInHierarchy && controlledFireables[missileIndex].ReadyToFire())
                {
                    fireAnim.SetTrigger(controlledFireables[missileIndex].animationTrigger);
                }
            }
            else
            {
                // Leaping or staggered: the beam is forced off and ResetNextFire(0f) is called on
                // every controlled fireable on each frame this lasts.
                beamObject.SetActive(false);
                foreach (Fireable p in controlledFireables)
                {
                    p.ResetNextFire(0f);
                }
            }
        }
    }

    public void FireFireable(string fireableName)
    {
        if (GotDestroyed)
        {
            return;
        }

        // The first enabled movement component wins, so with several enabled only the earliest
        // from GetComponents supplies the force.
        foreach (EnemyMovement m in movers)
        {
            if (m.enabled)
            {
                movementVel = m.MovementForce;
                break;
            }
        }

        // A name matching basicFire is never looked up among controlled fireables; otherwise every
        // active controlled fireable with that name fires, not just the first.
        if (basicFire.fireableName == fireableName)
        {
            basicFire.Fire(source, movementVel);
        }
        else
        {
            foreach (Fireable p in controlledFireables)
            {
                if (p.fireableName == fireableName && p.gameObject.activeInHierarchy)
                {
                    p.Fire(source, movementVel);
                }
            }
        }
    }
}
