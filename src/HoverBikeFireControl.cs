/*
 * Holds the bike's fireables back, resetting their timers, until the active movement mode first
 * reports it ahead of the player. From then on, until GotDestroyed is set, each active fireable
 * that is ready sets its animator trigger. FireFireable fires every active fireable with the given
 * name, passing the audio source and the active mover's movement force.
 */
using UnityEngine;

public class HoverBikeFireControl : MonoBehaviour
{
    public GameObject moveModeContainer;
    EnemyMovement[] movers;

    public Fireable[] controlledFireables = new Fireable[0];

    Animator fireAnim;
    AudioSource source;

    bool gotAhead = false;
    float forwardDist = 0;

    public bool GotDestroyed { get; set; } = false;

    void Start()
    {
        source = GetComponent<AudioSource>();
        fireAnim = GetComponent<Animator>();
        movers = moveModeContainer.GetComponents<EnemyMovement>();

        foreach (Fireable fireable in controlledFireables)
        {
            fireable.Init(0f);
        }
    }

    void Update()
    {
        // Reads forwardDistance from the first active and enabled mover; if none is active,
        // forwardDist keeps its last value. gotAhead is never cleared, so firing stays allowed
        // even if the bike later falls behind.
        if (!gotAhead)
        {
            foreach (EnemyMovement movement in movers)
            {
                if (movement.isActiveAndEnabled)
                {
                    forwardDist = movement.forwardDistance;
                    break;
                }
            }
            if (forwardDist > 0)
            {
                gotAhead = true;
            }
            else
            {
                foreach (Fireable fireable in controlledFireables)
                {
                    fireable.ResetNextFire(0f);
                }
            }
        }
        else if (!GotDestroyed)
        {
            foreach (Fireable fireable in controlledFireables)
            {
                // Readiness only sets the animator trigger; the shot itself goes through
                // FireFireable.
                if (fireable.gameObject.activeInHierarchy 
                 && fireable.ReadyToFire())
                {
                    fireAnim.SetTrigger(fireable.animationTrigger);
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

        // The movement force stays zero when no mover is active and enabled.
        Vector3 movementForce = Vector3.zero;
        foreach (EnemyMovement movement in movers)
        {
            if (movement.isActiveAndEnabled)
            {
                movementForce = movement.MovementForce;
                break;
            }
        }
        
        foreach (Fireable fireable in controlledFireables)
        {
            // Several fireables can share a name; every active one with that name fires.
            if (fireable.fireableName == fireableName 
                && fireable.gameObject.activeInHierarchy)
            {
                fireable.Fire(source, movementForce);
            }
        }
    }
}
