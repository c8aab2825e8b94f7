/*
 * Steers and brakes the bike with the right stick on a built stage. It checks lateral movement,
 * the clamp at the road edge and the lean sign, that recenter and hold override the stick for a
 * time, and that full braking moves from an instant value to a sustained one.
 */
using UnityEngine;
using Xunit;

public class SteeringTests : GameTest
{
    /// <summary>
    /// The x axis steers and the y axis throttles, so a negative y brakes.
    /// </summary>
    static void Stick(float x, float y = 0f) => OVRInput.Set(OVRInput.Axis2D.PrimaryThumbstick, OVRInput.Controller.RTouch, new Vector2(x, y));

    [Fact]
    public void SteeringMovesTheBikeAcrossTheRoadUpToItsEdgeAndLeansIt()
    {
        Stage.Build().Activate();
        Stick(1f);
        Run(0.5f);
        Assert.InRange(Player.RoadCenterDistance, 5f, 9f);
        Assert.True(Player.BikeAnim.GetFloat("BikeLean") < -10f);
        Run(1.5f);
        // After two seconds of full right steering, the mover is clamped at MaxSideDistance.
        Assert.Equal(Player.MaxSideDistance, Player.Mover.transform.localPosition.x, 3);
        Stick(-1f);
        Run(0.5f);
        Stick(0f);
        Assert.InRange(Player.RoadCenterDistance, 5f, 9f);
        // Steering back left flips the lean to a positive value.
        Assert.True(Player.BikeAnim.GetFloat("BikeLean") > 10f);
    }

    [Theory]
    [InlineData(true, -1)]
    [InlineData(false, 0)]
    public void RecenterAndHoldOverrideTheStick(bool recenter, int expected)
    {
        Stage.Build().Activate();
        Stick(1f);
        Run(0.3f);
        float x = Player.Mover.transform.localPosition.x;
        if (recenter) Player.Mover.Recenter(Time.time + 1f);
        else Player.Mover.HoldPosition(Time.time + 1f);
        Run(0.2f);
        Stick(0f);
        // The change is rounded to three decimals, so tiny drift still counts as no movement.
        Assert.Equal(expected, System.Math.Sign(System.Math.Round(Player.Mover.transform.localPosition.x - x, 3)));
    }

    [Fact]
    public void FullBrakeFadesToSustainedBraking()
    {
        Stage.Build().Activate();
        Stick(0f, -1f);
        Run(0.5f);
        // Sampled after 0.5 s of full brake, the adjustment should equal -forwardMovementControl.
        // After two more seconds, it should equal -sustainedBrakingControl.
        float instant = Player.Follower.playerSpeedAdjustment;
        Run(2f);
        Stick(0f);
        Assert.Equal(-Player.Mover.forwardMovementControl, instant, 3);
        Assert.Equal(-Player.Mover.sustainedBrakingControl, Player.Follower.playerSpeedAdjustment, 3);
    }
}
