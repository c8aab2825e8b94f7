/*
 * Fires the grenade through fireSource with the mover's current movement force, doing nothing once
 * GotDestroyed is set.
 */
using UnityEngine;

public class BorgFireControl : MonoBehaviour
{
    public bool GotDestroyed { get; set; }
    public EnemyMovement mover;

    public AudioSource fireSource;
    public Fireable grenadeFireable;

    public void LaunchGrenade()
    {
        if (GotDestroyed)
        {
            return;
        }
        
        grenadeFireable.Fire(fireSource, mover.MovementForce);
    }
}
