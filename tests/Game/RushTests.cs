/*
 * Covers the slow-motion (rush) meter. Drawing both sidearms with a full meter slows time and
 * drains energy, and releasing them returns time to normal through a fixed order of states. A
 * single sidearm does nothing, and touching a rush zone adds energy depending on the throttle.
 * Slomo is static, so each test restores the held flags, and the event subscription is removed in
 * finally blocks.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RushTests : GameTest
{
    static Stage Ride()
    {
        var stage = Stage.Build();
        stage.Activate();
        Run(0.1f);
        return stage;
    }

    /// <summary>
    /// Sets the held flag on both guns directly, bypassing grip input.
    /// </summary>
    static void Hold(Stage stage, bool held) => stage.RightGun.BeingHeld = stage.LeftGun.BeingHeld = held;

    [Fact]
    public void FullMeterAndBothSidearmsDrawnSlowTimeAndDrainTheMeter()
    {
        var stage = Ride();
        var states = new List<SlowMotionState>();
        // Every state change is appended to the list. The handler is removed in finally so the
        // static event does not keep this test's list.
        Slomo.OnSlowMotionStateChange onChange = states.Add;
        Slomo.onStateChange += onChange;
        try
        {
            Slomo.SlomoEnergy = 100f;
            Hold(stage, true);
            Run(1.1f);
            Assert.Equal(SlowMotionState.Slow, Slomo.State);
            Assert.Equal(0.1f, Time.timeScale, 4);
            // At time scale 0.1, the firing speed is expected to be its square root, about 0.316.
            Assert.Equal(System.MathF.Sqrt(0.1f), Slomo.FiringSpeed, 3);
            float energy = Slomo.SlomoEnergy;
            // Entering slow motion costs enterSlomoDrain, with up to 5 more lost during the 1.1 s
            // run.
            Assert.InRange(energy, 100f - Slomo.instance.enterSlomoDrain - 5f, 100f - Slomo.instance.enterSlomoDrain);
            Run(1f);
            // One more second of slow motion removes drainPerSecond, checked to one decimal place.
            Assert.Equal(energy - Slomo.instance.drainPerSecond, Slomo.SlomoEnergy, 1);

            Hold(stage, false);
            Run(1.1f);
        }
        finally
        {
            Slomo.onStateChange -= onChange;
            // The guns are released again in finally, so a failed assert does not leave slow
            // motion running for other tests.
            Hold(stage, false);
        }
        Assert.Equal(new[] { SlowMotionState.Slowing, SlowMotionState.Slow, SlowMotionState.Returning, SlowMotionState.Normal }, states);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void OneSidearmDoesNotSlowTime()
    {
        var stage = Ride();
        Slomo.SlomoEnergy = 100f;
        stage.RightGun.BeingHeld = true;
        try
        {
            Run(0.5f);
        }
        finally
        {
            Hold(stage, false);
        }
        Assert.Equal(SlowMotionState.Normal, Slomo.State);
        Assert.Equal(1f, Time.timeScale);
    }

    [Theory]
    [InlineData(1f, 5f)]
    [InlineData(-1f, 0f)]
    public void RushZoneTouchedByAHandGivesRushByThrottleOnce(float throttle, float gain)
    {
        var stage = Ride();
        var zone = Stage.Add<RushZone>(stage.Obj("RushZone"));
        OVRInput.Set(OVRInput.Axis2D.PrimaryThumbstick, OVRInput.Controller.RTouch, new Vector2(0f, throttle));
        // Two frames of throttle so the bike's state reflects the stick before the zone is
        // touched.
        Run(2f / 60f);
        OVRInput.Set(OVRInput.Axis2D.PrimaryThumbstick, OVRInput.Controller.RTouch, Vector2.zero);
        float energy = Slomo.SlomoEnergy;
        var hand = stage.RightHand.GetComponent<SphereCollider>();
        zone.SendMessage("OnTriggerEnter", hand);
        // The second touch must add nothing: the gain counts once, and the zone is expected to
        // switch itself off.
        zone.SendMessage("OnTriggerEnter", hand);
        Assert.Equal(energy + gain, Slomo.SlomoEnergy, 3);
        Assert.False(zone.gameObject.activeSelf);
    }
}
