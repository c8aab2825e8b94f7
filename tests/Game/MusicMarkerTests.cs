/*
 * Checks that music markers drive waves: "WaveA" starts wave 1 and "LullAEnd" starts wave 2. The
 * static waveStarted handler is removed in finally.
 */
using UnityEngine;
using Xunit;

public class MusicMarkerTests : GameTest
{
    [Fact]
    public void LullEndMarkerEndsTheWaveAndStartsTheNext()
    {
        var stage = Stage.Build();
        var started = new System.Collections.Generic.List<int>();
        WaveHandler.OnWaveChange onStarted = wave => started.Add(wave);
        WaveHandler.waveStarted += onStarted;
        try
        {
            stage.Activate();
            stage.Music.OnTimelineMarker("WaveA");
            Run(1f);
            Assert.Equal(new[] { 1 }, started);

            stage.Music.OnTimelineMarker("LullAEnd");
            Run(0.1f);
            Assert.Equal(new[] { 1, 2 }, started);
            // After the second start, CurrentWave reads 1 while the started list holds 1 and 2.
            Assert.Equal(1, WaveHandler.CurrentWave);
        }
        finally
        {
            WaveHandler.waveStarted -= onStarted;
        }
    }
}
