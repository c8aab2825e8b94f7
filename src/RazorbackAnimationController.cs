/*
 * Wraps the Razorback's animator and audio. It exposes spawn, armor and death state as animator
 * bools, holds the ramming state that RazorbackMovement reads and writes, and on explosion spawns
 * the destroyed object and raises onExplode. Initialize caches the components once and can run
 * from either Awake or ExitSpawnAnim.
 */
using UnityEngine;
using UnityEngine.Events;

public class RazorbackAnimationController : MonoBehaviour
{
    public bool isRegularEnemy;
    public BossPhaseController phaseController;
    public Transform destroyedObject;
    public AudioClip rearArmorOpen;
    public AudioClip rearArmorClose;
    public Breakable rearArmor;
    public UnityEvent onExplode;

    private AudioSource source;
    private bool isInitialized = false;

    /// <summary>
    /// Serialized but hidden; set from animation events through SetRammingState and changed
    /// directly by RazorbackMovement on ram collisions.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    public RammingState rammingState;

    #region MonoBehav

    void Awake()
    {
        Initialize();
    }

    #endregion

    #region Utilities

    public Animator BikeAnimator { get; private set; }

    private void Initialize()
    {
        if (isInitialized)
        {
            return;
        }

        BikeAnimator = GetComponent<Animator>();
        source = GetComponent<AudioSource>();

        isInitialized = true;
    }

    public bool IsSpawning
    {
        get
        {
            return BikeAnimator.GetBool("IsSpawning");
        }
    }

    // This is an animation event function
    public void StartBossSlomo()
    {
        if (!isRegularEnemy)
        {
            Slomo.State = SlowMotionState.SlowingBoss;
        }
    }

    // Called by animation event function
    public void ExitSpawnAnim()
    {
        // Repeated so BikeAnimator is cached even if this runs before Awake; RazorbackPartManager
        // also calls this directly.
        Initialize();

        BikeAnimator.SetBool("IsSpawning", false);
        phaseController.EnterPhase(1);
    }

    // To be called by animation event functions
    public void SetRammingState(int state)
    {
        this.rammingState = (RammingState) state;
    }

    public void ExposeRearCore(bool exposed)
    {
        // Acts only when the requested state differs, so the open or close sound plays once per
        // change; closing also refills the rear armor's hit points.
        if (exposed != BikeAnimator.GetBool("ArmorRaised"))
        {
            BikeAnimator.SetBool("ArmorRaised", exposed);
            source.clip = exposed ? rearArmorOpen : rearArmorClose;
            source.Play();
            if (!exposed)
            {
                rearArmor.ResetHitPoints();
            }
        }
    }

    public void RunDeathAnimation()
    {
        BikeAnimator.SetBool("death", true);
        rammingState = RammingState.Recovering;
    }

    public void Explode()
    {
        Instantiate(destroyedObject, transform.position, transform.rotation);
        if (onExplode != null)
        {
            onExplode.Invoke();
        }
    }

    #endregion

} // class
