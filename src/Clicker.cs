/*
 * Calls a subclass's input test once per frame and fires onClicked on every frame the test returns
 * true, so held input fires again each frame rather than once per press.
 */
using UnityEngine;
using UnityEngine.Events;

public abstract class Clicker : MonoBehaviour
{
    protected abstract bool ClickHappened();

    public UnityEvent onClicked;

    private void Update()
    {
        if (ClickHappened())
        {
            onClicked?.Invoke();
        }
    }
}

public class ClickerOVR : Clicker
{
    protected override bool ClickHappened()
    {
        // A click is any pressure at all on either index trigger, or button One or Two held, on
        // either Touch controller.
        if (OVRInput.Get(OVRInput.Axis1D.PrimaryIndexTrigger, OVRInput.Controller.RTouch) > 0)
        {
            return true;
        }
        else if (OVRInput.Get(OVRInput.Axis1D.PrimaryIndexTrigger, OVRInput.Controller.LTouch) > 0)
        {
            return true;
        }
        else if (OVRInput.Get(OVRInput.Button.One, OVRInput.Controller.RTouch) ||
            OVRInput.Get(OVRInput.Button.One, OVRInput.Controller.LTouch))
        {
            return true;
        }
        else if (OVRInput.Get(OVRInput.Button.Two, OVRInput.Controller.RTouch) ||
            OVRInput.Get(OVRInput.Button.Two, OVRInput.Controller.LTouch))
        {
            return true;
        }
        return false;
    }
}
