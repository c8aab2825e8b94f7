/*
 * Toggles the crate's Open animator parameter and fires the tarp trigger, then ignores further
 * toggles until CrateButtonUnlock is called.
 */
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Policy;
using UnityEngine;
using UnityEngine.Events;

public class PaintCrate : MonoBehaviour
{
    public Animator tarpAnimator;

    private Animator anim;
    //This is to prevent the animation glitching out.

    private bool buttonLocked;

    private void Awake()
    {
        anim = GetComponent<Animator>();
    }

    public void CrateOpenToggle()
    {
        if(buttonLocked == false)
        {
            tarpAnimator.SetTrigger("TarpOff");
            // Inverts the current value, so each accepted call alternates between open and closed.
            anim.SetBool("Open", !anim.GetBool("Open"));
            buttonLocked = true;
        }
    }

    public void CrateButtonUnlock()
    {
        // The only place the lock is cleared.
        buttonLocked = false;
    }
}
