/*
 * Every frame it asks the sibling Fireable whether it is ready and fires it if so. It passes the
 * optional mover's path velocity, or zero, so that shots inherit the carrier's motion.
 */
using UnityEngine;

public class FireAtWill : MonoBehaviour
{
    public EnemyMovement optionalMover;
    Fireable fireable;
    AudioSource fireSource;

    void Start()
    {
        fireable = GetComponent<Fireable>();
        fireSource = GetComponent<AudioSource>();
    }

    void Update()
    {
        if (fireable.ReadyToFire())
        {
            if (optionalMover != null)
            {
                fireable.Fire(fireSource, optionalMover.MovementForce);
            }
            else
            {
                fireable.Fire(fireSource, Vector3.zero);
            }
        }
    }
}
