/*
 * Holds a bike's animator-facing state (spawn and decouple flags, ramming state, falling and spawn
 * turning), which movement scripts read each frame. Its public methods set that state or start the
 * death sequence: a randomly timed swerve followed by a flip, plus a randomly delayed explosion.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public enum RammingState
{
    Idling, Left, LeftRecoil, LeftStrafing, Right, RightRecoil, RightStrafing, Recovering
}

public class EnemyBikeAnimationController : MonoBehaviour
{
    public Transform destroyedObject;
    public UnityEvent onExplode;

    public float minDeathSwerveTime = .5f;
    public float maxDeathSwerveTime = 1.5f;
    public float minTimeTilExplode = .5f;
    public float maxTimeTilExplode = 3.4f;

    /// <summary>
    /// Shared with the movement scripts and also set by SetRammingState.
    /// </summary>
    [SerializeField, HideInInspector]
    public RammingState rammingState;
    public Animator BikeAnimator { get; private set; }

    private bool initialized;

    public bool SpawnTurning { get; private set; }
    public bool Falling { get; set; }

    /// <summary>
    /// Counts both the spawn animation and the decouple animation as spawning.
    /// </summary>
    public bool IsSpawning { get { return BikeAnimator.GetBool("IsSpawning") || BikeAnimator.GetBool("IsDecoupling"); } }

    private void Start()
    {
        if (!initialized)
        {
            Initialize();   
        }
    }

    private void Initialize()
    {
        BikeAnimator = GetComponent<Animator>();
        initialized = true;
    }

    /// <summary>
    /// Initializes itself because BikePartManager.ConfigureByName can call this before Start has
    /// run.
    /// </summary>
    public void ExitSpawnAnim()
    {
        if (!initialized)
        {
            Initialize();
        }
            
        BikeAnimator.SetBool("IsSpawning", false);
        BikeAnimator.SetBool("IsDecoupling", false);
        SpawnTurning = false;
    }

    public void SpawnTurn()
    {
        SpawnTurning = true;
    }

    public void EndSpawnTurn()
    {
        SpawnTurning = false;
    }

    public void Decouple(CoupledSource source)
    {
        // TrainJump is true only for a train source.
        BikeAnimator.SetBool("TrainJump", source == CoupledSource.Train);
        BikeAnimator.SetBool("IsDecoupling", true);
    }

    /// <summary>
    /// The int maps to the enum order: 0 Idling, 1 Left, 2 LeftRecoil, 3 LeftStrafing, 4 Right, 5
    /// RightRecoil, 6 RightStrafing, 7 Recovering.
    /// </summary>
    public void SetRammingState(int state)
    {
        rammingState = (RammingState) state;
    }

    public void DetermineExplodeTime()
    {
        StartCoroutine(ExplodeAfterSeconds());
    }

    public void BeginDeathAnimation()
    {
        StartCoroutine(RunDeathAnimation());
    }

    public void Boom()
    {
        Instantiate(destroyedObject, transform.position, transform.rotation);
        onExplode?.Invoke();
    }

    public void StartFalling()
    {
        Falling = true;
    }

    public void StopFalling()
    {
        Falling = false;
    }

    private IEnumerator RunDeathAnimation()
    {
        // Starts death_swerve at a random point in the clip and sets Recovering, then triggers
        // death_flip after 0.5 to 1.5 s by default.
        BikeAnimator.Play("death_swerve", -1, Random.Range(0f, 1f));
        rammingState = RammingState.Recovering;
        yield return new WaitForSeconds(Random.Range(minDeathSwerveTime, maxDeathSwerveTime));
        BikeAnimator.SetTrigger("death_flip");
    }

    private IEnumerator ExplodeAfterSeconds()
    {
        // Waits 0.5 to 3.4 s by default before Boom spawns the destroyed object at the bike's pose
        // and raises onExplode.
        yield return new WaitForSeconds(Random.Range(minTimeTilExplode, maxTimeTilExplode));
        Boom();
    }
}
