/*
 * Exercises both hand rigs through simulated input. The Oculus hand draws, fires and holsters its
 * sidearm. An OpenXR hand, built by HandIn, presses a button, drags a slider and backs out of the
 * menu. The last test checks that grab cooldowns keep their length after a stretch at time scale
 * zero. Controller values, XR device features, Hand.menuOpen and GameMenu.closeTriggered are
 * static, so the later tests reset them in finally blocks; this keeps buttons released and the
 * menu closed for whatever runs next.
 */
using UnityEngine;
using UnityEngine.XR;
using Xunit;

public class HandTests : GameTest
{
    /// <summary>
    /// Sets the right Touch controller only. A value stays until it is set again, so every press
    /// here is paired with a release.
    /// </summary>
    static void Press(OVRInput.Button button, bool down) => OVRInput.Set(button, OVRInput.Controller.RTouch, down);

    [Fact]
    public void OvrHandDrawsItsSidearmAndPullsItsTrigger()
    {
        // Both statics are cleared first because they carry over between tests.
        Hand.menuOpen = false;
        Hand.HoldLock = false;
        var stage = Stage.Build();
        int shots = 0;
        stage.RightGun.onTriggerDownHeld.AddListener(() => shots++);
        stage.Activate();
        // After activation the hand is attached to the sidearm but is not yet holding it.
        Run(0.2f);
        Assert.Same(stage.RightGun.gameObject, stage.RightHand.AttachedTo);

        // A full press and release of A makes the hand grip the sidearm. The same press-release
        // pair further down lets it go, while the hand stays attached.
        Press(OVRInput.Button.One, true);
        Run(0.1f);
        Press(OVRInput.Button.One, false);
        Run(0.1f);
        Assert.Equal("SidearmRight", stage.RightHand.GrippedObject);
        Assert.True(stage.RightGun.BeingHeld);

        // A full trigger pull for 0.2 s must raise onTriggerDownHeld. Only a positive count is
        // required, not an exact number of shots.
        OVRInput.Set(OVRInput.Axis1D.PrimaryIndexTrigger, OVRInput.Controller.RTouch, 1f);
        Run(0.2f);
        OVRInput.Set(OVRInput.Axis1D.PrimaryIndexTrigger, OVRInput.Controller.RTouch, 0f);
        Run(0.1f);
        Assert.True(shots > 0);

        Press(OVRInput.Button.One, true);
        Run(0.1f);
        Press(OVRInput.Button.One, false);
        Run(0.1f);
        Assert.False(stage.RightGun.BeingHeld);
        Assert.Same(stage.RightGun.gameObject, stage.RightHand.AttachedTo);
    }

    [Fact]
    public void OpenXRHandGrabsASliderPressesAButtonAndGoesBack()
    {
        // Fetched before the try so that the finally block can release grip and the secondary
        // button on this same device, even when an assertion fails.
        var device = InputDevices.GetDeviceAtXRNode(XRNode.RightHand);
        // The menu flag is set for this test. closeTriggered is cleared so the last check can only
        // pass through this test's own back press.
        Hand.menuOpen = true;
        GameMenu.closeTriggered = false;
        try
        {
            var menu = new GameObject("Menu");
            var hand = HandIn(menu);
            var slider = Stage.Add<InteractableSlider>(new GameObject("Slider"));
            slider.transform.SetParent(menu.transform);
            slider.maxPosition = new Vector3(1f, 0f, 0f);
            var values = new System.Collections.Generic.List<Vector2>();
            slider.onSliderChange.AddListener(values.Add);
            var button = Stage.Add<BikeButton>(new GameObject("Button", typeof(BoxCollider), typeof(Animator)));
            button.transform.SetParent(menu.transform);
            int presses = 0;
            button.onButtonPressed.AddListener(() => presses++);
            Run(0.1f);

            var finger = hand.GetComponent<HandToControllerTracking>().pointerColliders[0];
            // The trigger callbacks are sent directly instead of by physics: one enter, then six
            // stays, each followed by a 1/60 s step. That sequence must count as exactly one
            // press.
            button.SendMessage("OnTriggerEnter", finger);
            for (int i = 0; i < 6; i++)
            {
                button.SendMessage("OnTriggerStay", finger);
                Engine.Step(1f / 60f);
            }
            Assert.Equal(1, presses);

            // Entering the slider's freshly added collider while gripping fully must attach the
            // hand to the slider within 0.5 s.
            hand.SendMessage("OnTriggerEnter", slider.gameObject.AddComponent<BoxCollider>());
            device.SetFeatureValue(CommonUsages.grip, 1f);
            Run(0.5f);
            Assert.Same(slider.gameObject, hand.AttachedTo);
            // Moving the controller offset's parent 0.5 along x drags the slider. With maxPosition
            // (1, 0, 0), the last reported value has x equal to 0.5 within 3 decimals.
            hand.GetComponent<HandToControllerTracking>().handController.parent.position = new Vector3(0.5f, 0f, 0f);
            Run(0.2f);
            Assert.Equal(0.5f, values[^1].x, 3);
            // Releasing the grip must detach the hand.
            device.SetFeatureValue(CommonUsages.grip, 0f);
            Run(0.1f);
            Assert.Null(hand.AttachedTo);

            // The secondary button on the right XR device is what sets closeTriggered.
            device.SetFeatureValue(CommonUsages.secondaryButton, true);
            Run(0.1f);
            Assert.True(GameMenu.closeTriggered);
        }
        finally
        {
            Hand.menuOpen = false;
            device.SetFeatureValue(CommonUsages.grip, 0f);
            device.SetFeatureValue(CommonUsages.secondaryButton, false);
        }
    }

    [Fact]
    public void AfterAPauseTheHandsGrabCooldownsKeepTheirLength()
    {
        Hand.menuOpen = true;
        try
        {
            var stage = Stage.Build();
            var hand = stage.RightHand;
            var finger = stage.Obj("Finger", hand.gameObject, "Pointer").AddComponent<SphereCollider>();
            var button = Stage.Add<BikeButton>(new GameObject("Button", typeof(BoxCollider), typeof(Animator)));
            int presses = 0;
            button.onButtonPressed.AddListener(() => presses++);
            var can = Stage.Add<Can>(stage.Obj("Can"));
            stage.Activate();
            // One second passes at time scale 0 before any grab. The checks below then show the
            // grab and release cooldowns still last their normal time once time runs again.
            Time.timeScale = 0f;
            Run(1f);
            Time.timeScale = 1f;

            hand.SendMessage("OnTriggerEnter", can.gameObject.AddComponent<BoxCollider>());
            OVRInput.Set(OVRInput.Axis1D.PrimaryHandTrigger, OVRInput.Controller.RTouch, 1f);
            Run(0.5f);
            Assert.Equal("Can", hand.GrippedObject);
            // A dash button touched right after the grab is not pressed.
            button.SendMessage("OnTriggerEnter", finger);
            for (int i = 0; i < 6; i++)
            {
                button.SendMessage("OnTriggerStay", finger);
                Engine.Step(1f / 60f);
            }
            Assert.Equal(0, presses);

            // Let go, the hand can take the can again once the release cooldown is over.
            OVRInput.Set(OVRInput.Axis1D.PrimaryHandTrigger, OVRInput.Controller.RTouch, 0f);
            Run(0.1f);
            // After release the gripped name is an empty string.
            Assert.Equal("", hand.GrippedObject);
            // Gripping again after the 0.1 s release wait must take the can again.
            OVRInput.Set(OVRInput.Axis1D.PrimaryHandTrigger, OVRInput.Controller.RTouch, 1f);
            Run(0.5f);
            Assert.Equal("Can", hand.GrippedObject);
        }
        finally
        {
            Hand.menuOpen = false;
            OVRInput.Set(OVRInput.Axis1D.PrimaryHandTrigger, OVRInput.Controller.RTouch, 0f);
        }
    }

    /// <summary>A right OpenXR hand in its tracking space, with a pointer finger, as the rig prefab holds it.</summary>
    static HandOpenXR HandIn(GameObject parent)
    {
        var trackingSpace = new GameObject("TrackingSpace");
        trackingSpace.transform.SetParent(parent.transform);
        var controller = new GameObject("Controller");
        controller.transform.SetParent(trackingSpace.transform);
        var go = new GameObject("RightHand", typeof(SphereCollider), typeof(BoxCollider), typeof(Rigidbody));
        // The object stays inactive while the tracking component receives its controller offset
        // and pointer colliders. It is activated only after the hand is added and marked
        // right-handed, so Unity does not run Awake or OnEnable on the components before those
        // fields are set.
        go.SetActive(false);
        go.transform.SetParent(trackingSpace.transform);
        var tracking = go.AddComponent<HandToControllerTracking>();
        // The offset sits under Controller, which is a sibling of the hand under TrackingSpace.
        // The slider test moves Controller to drag what the hand holds.
        tracking.handController = new GameObject("Offset").transform;
        tracking.handController.SetParent(controller.transform);
        var finger = new GameObject("Finger", typeof(SphereCollider));
        // The finger is tagged "Pointer" and stored as pointerColliders[0]. The button test sends
        // this collider as the one doing the pressing.
        finger.tag = "Pointer";
        finger.transform.SetParent(go.transform);
        tracking.pointerColliders = new Collider[] { finger.GetComponent<Collider>() };
        var hand = Stage.Add<HandOpenXR>(go);
        hand.isRightHand = true;
        go.SetActive(true);
        return hand;
    }
}
