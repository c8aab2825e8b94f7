/*
 * Restarts a shared stopwatch in every Update, so FrameDuration reports nanoseconds since this
 * frame's restart, or 0 before Awake.
 */
using UnityEngine;
using System.Diagnostics;

public class FrameTimer : MonoBehaviour
{
    private static Stopwatch stopwatch;
    private static long frequency;
    private static long nanoPerTick;

    public static long FrameDuration 
    {
        get { if(stopwatch == null) return 0; return stopwatch.ElapsedTicks * nanoPerTick; }
    }

    private void Awake()
    {
        stopwatch = new Stopwatch();
        frequency = Stopwatch.Frequency;
        // E.g. a frequency of 10,000,000 Hz gives 100 ns per tick.
        nanoPerTick = 1000000000L / frequency;
    }

    private void Update()
    {
        stopwatch.Restart();
    }
}
