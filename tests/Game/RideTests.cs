/*
 * Holds the right stick fully forward for five seconds, then checks the bike's speed, its distance
 * travelled, and that it still sits on the road curve.
 */
using UnityEngine;
using Xunit;

public class RideTests : GameTest
{
    [Fact]
    public void ThrottleCarriesTheBikeAlongTheRoad()
    {
        var stage = Stage.Build();
        stage.Activate();
        OVRInput.Set(OVRInput.Axis2D.PrimaryThumbstick, OVRInput.Controller.RTouch, new Vector2(0f, 1f));
        Run(5f);
        // The stick is released so the held input does not carry into later steps.
        OVRInput.Set(OVRInput.Axis2D.PrimaryThumbstick, OVRInput.Controller.RTouch, Vector2.zero);

        Assert.InRange(Player.Follower.speed, 45f, 48.1f);
        Assert.InRange(Player.DistanceOnPath, 200f, 240f);
        var onRoad = stage.Road.path.GetPointAtDistance(Player.Follower.DistanceOnPath);
        // The world position must match the path point at the follower's distance to within 0.01.
        Assert.True(Vector3.Distance(onRoad, Player.Follower.transform.position) < 0.01f);
    }
}
