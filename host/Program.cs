using System;
using UnityEngine;

/// <summary>
/// The game's start: first the boot scene's <see cref="PlatformManager"/>, whose entitlement check ends the run
/// when it refuses; past it, the plainest stage, stepped for a fixed simulated time with scripted controller input
/// (throttle on the right thumbstick, the right trigger held on the main gun), printing what the game's own code
/// reports.
/// </summary>
public static class Program
{
    const float FrameTime = 1f / 60f;
    const float RunTime = 45f;

    public static int Main()
    {
        int exceptions = 0, spawned = 0;
        bool quit = false;
        Application.quitting += () => quit = true;
        Application.logMessageReceived += (condition, stackTrace, type) =>
        {
            if (type == LogType.Exception)
            {
                exceptions++;
                Console.Error.WriteLine(condition + "\n" + stackTrace);
            }
        };

        // The boot scene holds the platform manager; it checks the entitlement as it wakes.
        new GameObject("PlatformManager").AddComponent<PlatformManager>();
        if (!quit)
        {
            WaveHandler.waveStarted += wave => Console.WriteLine($"{Time.time,6:F1}s  wave {wave} started");
            WaveHandler.waveEnded += wave => Console.WriteLine($"{Time.time,6:F1}s  wave {wave} ended");
            WaveHandler.enemySpawned += enemy =>
            {
                spawned++;
                Console.WriteLine($"{Time.time,6:F1}s  enemy spawned {enemy.GetComponent<Follower>().StartDistance - Player.DistanceOnPath:F0} m ahead");
            };

            var stage = Stage.Build();
            stage.Activate();
            OVRInput.Set(OVRInput.Axis2D.PrimaryThumbstick, OVRInput.Controller.RTouch, new Vector2(0f, 1f));
            OVRInput.Set(OVRInput.Axis1D.PrimaryIndexTrigger, OVRInput.Controller.RTouch, 1f);
            for (int frame = 1; !quit && Time.time < RunTime; frame++)
            {
                Engine.Step(FrameTime);
                if (frame % 300 == 0)
                {
                    Console.WriteLine($"{Time.time,6:F1}s  distance {Player.DistanceOnPath:F0} m, speed {Player.Follower.speed:F1} m/s, score {ScoreEvaluator.CurrentScore}, health {Player.Collision.PlayerHP:F0}");
                }
            }
            Console.WriteLine($"ran {Time.time:F0} s: distance {Player.DistanceOnPath:F0} m, enemies spawned {spawned}, score {ScoreEvaluator.CurrentScore}, health {Player.Collision.PlayerHP:F0}, exceptions {exceptions}");
        }
        if (quit) Console.WriteLine("the game quit");
        return exceptions == 0 ? 0 : 1;
    }
}
