/*
 * Builds a dashboard on the bike and wires the health meter's threshold event to an overlay tint,
 * a Critical warning light and an alarm, plus a speedometer. After 3 s with the right stick
 * forward, it checks the tint, the speed reading and the radar icon, then applies a 95-point hit.
 * The second test feeds a bare meter falling values and records which bands it raises.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HudTests : GameTest
{
    [Fact]
    public void DashboardWarnsOnLowHealthAndShowsSpeedAndRadar()
    {
        var stage = Stage.Build();
        var health = stage.Player.healthMeter;
        // The meter hears about damage only through this listener, which the test adds itself.
        stage.Player.playerCollision.tookDamageEvents.AddListener(health.AdjustMeter);
        var dash = stage.Obj("Dash", stage.Player.bike);
        dash.AddComponent<Image>().material = new Material();
        var overlay = Stage.Add<OverlayUI>(dash);
        overlay.colorChoices = new[] { Color.cyan };
        overlay.warningColor = Color.red;
        health.onThresholdCross.AddListener(overlay.TriggerWarningLights);
        var light = Stage.Add<EnableOnMeterThreshold>(stage.Obj("WarningLight", dash));
        light.threshToEnable = MeterThreshold.Critical;
        light.gameObject.SetActive(false);
        health.onThresholdCross.AddListener(light.ThresholdChanged);
        var alarm = Stage.Add<AudioOnMeterThreshold>(stage.Obj("Alarm", dash));
        health.onThresholdCross.AddListener(alarm.CrossedThreshold);
        stage.Player.follower.gameObject.tag = "MoveArea";
        var speedometer = Stage.Add<SpeedometerUI>(stage.Obj("Speedometer", dash));
        stage.Activate();
        OVRInput.Set(OVRInput.Axis2D.PrimaryThumbstick, OVRInput.Controller.RTouch, new Vector2(0f, 1f));
        // The WaveA marker comes before the radar checks, which expect exactly one TrackedVehicle
        // whose parent holds a ProximityUI.
        stage.Music.OnTimelineMarker("WaveA");
        Run(3f);
        OVRInput.Set(OVRInput.Axis2D.PrimaryThumbstick, OVRInput.Controller.RTouch, Vector2.zero);

        Assert.Equal(Color.cyan, dash.GetComponent<Image>().material.color);
        // The display reads in km/h: follower speed in m/s times 3.6, within ±2. For example, 20
        // m/s must read between 70 and 74.
        Assert.InRange(float.Parse(speedometer.largeDisplay.text), Player.Follower.speed * 3.6f - 2f, Player.Follower.speed * 3.6f + 2f);
        var icon = stage.Root.GetComponentsInChildren<TrackedVehicle>().Single(t => t.transform.parent.GetComponent<ProximityUI>() != null);
        Assert.True(icon.GetComponent<Image>().enabled);
        Assert.InRange(icon.transform.localPosition.y, 5f, 20f);

        // 95 damage from 100 leaves 5. The light set for Critical turns on, the alarm's last
        // one-shot is its critical clip, and the overlay tint turns red (r = 1).
        stage.Player.playerCollision.DamagingHit(95f, Vector3.forward);
        Run(0.1f);
        Assert.True(light.gameObject.activeSelf);
        Assert.Same(alarm.criticalClip, alarm.source.lastOneShot);
        Assert.Equal(1f, dash.GetComponent<Image>().material.color.r);
    }

    [Fact]
    public void MeterRaisesEachBandOnceAsItFalls()
    {
        var stage = new Stage();
        var meter = stage.Meter("Meter", stage.Root);
        stage.Activate();
        var bands = new List<MeterThreshold>();
        meter.onThresholdCross.AddListener(bands.Add);
        // Seven falling values produce five events, one for each band in order. A value that stays
        // in the band already reported raises nothing.
        foreach (var value in new[] { 60f, 40f, 30f, 20f, 5f, 2f, 0f }) meter.SetMeter(value);
        Assert.Equal(new[] { MeterThreshold.Normal, MeterThreshold.Low, MeterThreshold.VeryLow, MeterThreshold.Critical, MeterThreshold.Empty }, bands);
    }
}
