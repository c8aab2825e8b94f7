/*
 * Supplies Hand's input and haptics through Unity's XR InputDevices API for the left or right hand
 * node. The device is looked up once in Start; each frame ProcessControllerInput reads features
 * with TryGetFeatureValue and updates a value only when the device reports it, so unreported
 * features keep last frame's state. Button edges are derived against the stored down state, pause
 * comes from the left hand's menu button, and user presence toggles the hand rig. Velocity and
 * acceleration are read straight from the device.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.XR;

public class HandOpenXR : Hand
{
    private InputDevice controller;

    private HapticCapabilities capabilities;

    private Vector3 velAcc;

    private Vector2 primary2D;

    private bool buttonOneCurrent;

    private bool buttonTwoCurrent;

    private bool thumbstickCurrent;

    private bool pauseCurrent;

    private bool present;

    private bool prevPresent;

    protected override void Start()
    {
        base.Start();

        // The device handle is taken only once, here.
        controller = isRightHand ?
            InputDevices.GetDeviceAtXRNode(XRNode.RightHand) :
            InputDevices.GetDeviceAtXRNode(XRNode.LeftHand);
        // Capabilities are cached; the rumble coroutines check them before sending impulses.
        controller.TryGetHapticCapabilities(out capabilities);
    }

    protected override void ProcessControllerInput()
    {
        // Presence shows or hides the rig, and the change from absent to present also resets
        // tracking.
        if (controller.TryGetFeatureValue(CommonUsages.userPresence, out present))
        {
            handRig.SetActive(present);
            if (present && !prevPresent)
            {
                tracking.ResetTracking();
            }
            prevPresent = present;
        }


        if (controller.TryGetFeatureValue(CommonUsages.primary2DAxis, out primary2D))
        {
            ThumbstickDirection = primary2D;
        }

        if (controller.TryGetFeatureValue(CommonUsages.trigger, out triggerInput))
        {
            Debug.Log(triggerInput);
        }
        if (controller.TryGetFeatureValue(CommonUsages.grip, out gripInput))
        {
            Debug.Log(gripInput);
        }

        // Edge flags are recomputed only when the button can be read; otherwise Pressed and
        // Released keep last frame's values.
        if (controller.TryGetFeatureValue(CommonUsages.primaryButton, out buttonOneCurrent))
        {
            PrimaryButtonPressed = (buttonOneCurrent && !buttonOneDown);
            PrimaryButtonReleased = (!buttonOneCurrent && buttonOneDown);
            buttonOneDown = buttonOneCurrent;
            if (buttonOneDown)
            {
                buttonOneHoldDuration += Time.deltaTime;
            }
        }

        if (controller.TryGetFeatureValue(CommonUsages.secondaryButton, out buttonTwoCurrent))
        {
            SecondaryButtonPressed = (buttonTwoCurrent && !buttonTwoDown);
            SecondaryButtonReleased = (!buttonTwoCurrent && buttonTwoDown);
            buttonTwoDown = buttonTwoCurrent;
        }

        // check for thumbstick click
        if (controller.TryGetFeatureValue(CommonUsages.primary2DAxisClick, out thumbstickCurrent))
        {
            ThumbstickPressed = (thumbstickCurrent && !thumbstickDown);
            ThumbstickReleased = (!thumbstickCurrent && thumbstickDown);
            thumbstickDown = thumbstickCurrent;
        }
        
        // for pause: left hand, check for menu button
        if (!isRightHand && controller.TryGetFeatureValue(CommonUsages.menuButton, out pauseCurrent))
        {
            pausePressed = (pauseCurrent && !pauseDown);
            pauseDown = pauseCurrent;
        }
    }

    public override void TouchRumble()
    {
        StartCoroutine(PerformTouchRumble());
    }

    private IEnumerator PerformTouchRumble()
    {
        // Sends on channel 0 only, and skips devices without impulse support; the 1 s impulse at
        // 0.2 amplitude is stopped after 0.2 s.
        if (capabilities.supportsImpulse && capabilities.numChannels > 0)
        {
            controller.SendHapticImpulse(0, 0.2f, 1.0f);
            yield return new WaitForSeconds(0.2f);
            controller.StopHaptics();
        }
    }

    public override void WeaponFireRumble()
    {
        StartCoroutine(PerformWeaponFireRumble());
    }

    private IEnumerator PerformWeaponFireRumble()
    {
        // Full amplitude, stopped after 0.1 s; skipped without impulse support.
        if (capabilities.supportsImpulse && capabilities.numChannels > 0)
        {
            controller.SendHapticImpulse(0, 1.0f, 1.0f);
            yield return new WaitForSeconds(0.1f);
            controller.StopHaptics();
        }
    }

    public override bool IsTracking()
    {
        bool tracked = false;
        // Reports untracked when the feature can't be read.
        if (controller.TryGetFeatureValue(CommonUsages.isTracked, out tracked))
        {
            return tracked;
        }
        return false;
    }

    public override Vector3 ControllerLocalAcceleration()
    {
        // Uses the device's own acceleration reading and returns zero when it is unavailable.
        if (controller.TryGetFeatureValue(CommonUsages.deviceAcceleration, out velAcc))
        {
            return velAcc;
        }
        return Vector3.zero;
    }

    public override Vector3 ControllerLocalVelocity()
    {
        if (controller.TryGetFeatureValue(CommonUsages.deviceVelocity, out velAcc))
        {
            return velAcc;
        }
        return Vector3.zero;
    }

    public override bool HasInputFocus()
    {
        // Uses application focus as the input-focus signal.
        return Application.isFocused;
    }
}
