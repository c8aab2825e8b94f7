/*
 * Supplies Hand's input and haptics from OVRInput for the Touch controller chosen by isRightHand.
 * ProcessControllerInput reads analog and button values each frame and derives edge flags from the
 * stored down state, while velocity and acceleration are estimated in FixedUpdate from the hand's
 * local position. Pause is a two-hand gesture linked by a static flag: the right hand marks button
 * two as held, and a left thumbstick click then raises pausePressed. OVRManager input-focus events
 * show or hide the hand rig.
 */
using OVR;
using System.Collections;
using UnityEngine;

public class HandOVR : Hand
{
    /// <summary>
    /// Because this is zero, pauseHoldPending becomes true on the first frame button two is held.
    /// </summary>
    private const float HOLD_TIME_FOR_PAUSE = 0.0f;

    private OVRInput.Controller controller;

    private Vector3 prevPosition;

    private Vector3 prevVelocity;

    private Vector3 currentVelocity;

    private float pauseHoldDuration;

    //this is static because both hands get the start button press down and release up
    private static bool pauseHoldPending;

    /// <summary>
    /// Each subscription is removed in OnDisable, so a disabled hand receives no focus events.
    /// </summary>
    void OnEnable()
    {
        OVRManager.InputFocusAcquired += FocusGained;
        OVRManager.InputFocusLost += FocusLost;
    }
    void OnDisable()
    {
        OVRManager.InputFocusAcquired -= FocusGained;
        OVRManager.InputFocusLost -= FocusLost;
    }

    protected override void Start ()
    {
        base.Start();
        controller = isRightHand ? OVRInput.Controller.RTouch : OVRInput.Controller.LTouch;
    }

    /// <summary>
    /// Finite differences per physics step: moving 0.01 local units in a 0.02 s step gives 0.5
    /// units/s. The acceleration returned later is the change in velocity per step, not divided by
    /// the step time.
    /// </summary>
    private void FixedUpdate()
    {
        prevVelocity = currentVelocity;
        currentVelocity = (transform.localPosition - prevPosition) / Time.fixedDeltaTime;
        prevPosition = transform.localPosition;
    }

    protected override void ProcessControllerInput()
    {
        ThumbstickDirection = OVRInput.Get(OVRInput.Axis2D.PrimaryThumbstick, controller);

        triggerInput = OVRInput.Get(OVRInput.Axis1D.PrimaryIndexTrigger, controller);
        gripInput = OVRInput.Get(OVRInput.Axis1D.PrimaryHandTrigger, controller);

        bool buttonOneCurrent = OVRInput.Get(OVRInput.Button.One, controller);
        // Pressed and Released are true only on the frame the state changes.
        PrimaryButtonPressed = (buttonOneCurrent && !buttonOneDown);
        PrimaryButtonReleased = (!buttonOneCurrent && buttonOneDown);
        buttonOneDown = buttonOneCurrent;
        if (buttonOneDown)
        {
            // Uses scaled deltaTime, so the hold timer does not advance while time is stopped.
            buttonOneHoldDuration += Time.deltaTime;
        }

        bool buttonTwoCurrent = OVRInput.Get(OVRInput.Button.Two, controller);
        SecondaryButtonPressed = (buttonTwoCurrent && !buttonTwoDown);
        SecondaryButtonReleased = (!buttonTwoCurrent && buttonTwoDown);
        buttonTwoDown = buttonTwoCurrent;

        bool thumbstickCurrent = OVRInput.Get(OVRInput.Button.PrimaryThumbstick, controller);
        ThumbstickPressed = (thumbstickCurrent && !thumbstickDown);
        ThumbstickReleased = (!thumbstickCurrent && thumbstickDown);
        thumbstickDown = thumbstickCurrent;
        
        // The right hand only keeps pauseHoldPending in step with button two.
        if (isRightHand)
        {
            if (buttonTwoDown)
            {
                pauseHoldDuration += Time.deltaTime;
                if (pauseHoldDuration >= HOLD_TIME_FOR_PAUSE)
                {
                    pauseHoldPending = true;
                }
                else
                {
                    pauseHoldPending = false;
                }
            }
            else
            {
                pauseHoldDuration = 0.0f;
                pauseHoldPending = false;
            }
        }
        else
        {
            //oculus doesn't support menu button input on Touch
            //using thumbstick instead
            if (ThumbstickPressed && pauseHoldPending)
            {
                pausePressed = true;
                ThumbstickPressed = false; // cancel thumbstick input this frame
            }
            else
            {
                pausePressed = false;
            }
        }
    }

    private void FocusGained()
    {
        // Regaining focus shows the rig again and resets tracking.
        handRig.SetActive(true);
        tracking.ResetTracking();
    }

    private void FocusLost()
    {
        handRig.SetActive(false);
    }

    public override void TouchRumble()
    {
        // Runs at full frequency and 0.2 amplitude, then a coroutine zeroes the vibration after
        // 0.2 s.
        StartCoroutine(PerformTouchRumble(isRightHand ? 
            OVRInput.Controller.RTouch : 
            OVRInput.Controller.LTouch));
    }

    private IEnumerator PerformTouchRumble(OVRInput.Controller controller)
    {
        OVRInput.SetControllerVibration(1.0f, 0.2f, controller);
        yield return new WaitForSeconds(0.2f);
        OVRInput.SetControllerVibration(0.0f, 0.0f, controller);
    }

    public override void WeaponFireRumble()
    {
        // Runs at 0.2 frequency and full amplitude, then a coroutine zeroes the vibration after
        // 0.1 s.
        StartCoroutine(PerformWeaponFireRumble(isRightHand ?
            OVRInput.Controller.RTouch :
            OVRInput.Controller.LTouch));
    }

    private IEnumerator PerformWeaponFireRumble(OVRInput.Controller controller)
    {
        OVRInput.SetControllerVibration(0.2f, 1.0f, controller);
        yield return new WaitForSeconds(0.1f);
        OVRInput.SetControllerVibration(0.0f, 0.0f, controller);
    }

    public override bool IsTracking()
    {
        return OVRInput.GetControllerPositionTracked(controller);
    }

    public override Vector3 ControllerLocalAcceleration()
    {
        return currentVelocity - prevVelocity;
    }

    public override Vector3 ControllerLocalVelocity()
    {
        return currentVelocity;
    }

    public override bool HasInputFocus()
    {
        return OVRManager.hasInputFocus;
    }
}
