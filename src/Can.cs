/*
 * Works as a held pickup whose hand animator's "Grenade" flag is set on activate and cleared on
 * deactivate. Letting go sets a dropped flag, and the next physics step detaches and releases the
 * can once no actor holds it. The touch, approach, retreat, collision and trigger callbacks do
 * nothing.
 */
using UnityEngine;

/*
 * A consumable item kicked into the player' s path by Mute-Ica enemy.
 */
public class Can : Pickupable
{
    Vector3 lastPos = Vector3.zero;
    Vector3 posChange = Vector3.zero;

    protected override void Start()
    {
        rb = GetComponent<Rigidbody>();
        base.Start();
    }


    protected override void FixedUpdate()
    {
        // The flag is cleared before Release so the detach runs only once for each drop.
        if (!Actor && dropped)
        {
            dropped = false;
            transform.parent = null;
            Release();
        }
        base.FixedUpdate();
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        Actor.handAnimator.SetBool("Grenade", true);
    }

    protected override void OnDeactivate()
    {
        if (Actor != null)
        {
            dropped = true;
            // Records whether the actor was tracking while it still holds the can.
            AddTrackInfo(Actor.IsTracking());
            Actor.handAnimator.SetBool("Grenade", false);
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
    }

    public override void TriggerDown(float triggerWeight)
    {
    }

    public override void TriggerUp()
    {
    }

    protected override void OnTouched(Hand actor)
    {
    }

    protected override void OnApproachedBy(Hand actor)
    {
    }

    protected override void OnRetreatFrom(Hand actor)
    {

    }
}
