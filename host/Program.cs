using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The game's start: builds the plainest stage, then steps frames for a fixed simulated time with scripted
/// controller input (throttle on the right thumbstick, the right trigger held on the main gun) and prints what the
/// game's own code reports. The host also does two things only the engine or FMOD would: it raises the music's
/// timeline markers at fixed times, and it delivers each main-gun shell's collision with the enemy it was fired
/// toward once the shell has had time to fly there.
/// </summary>
public static class Program
{
    const float FrameTime = 1f / 60f;
    const float RunTime = 45f;

    static readonly (float time, FMODMarker marker)[] Timeline = { (0f, FMODMarker.WaveA), (15f, FMODMarker.LullAEnd), (30f, FMODMarker.LullBEnd) };

    public static int Main()
    {
        int exceptions = 0, spawned = 0, shots = 0;
        Application.logMessageReceived += (condition, stackTrace, type) =>
        {
            if (type == LogType.Exception)
            {
                exceptions++;
                Console.Error.WriteLine(condition + "\n" + stackTrace);
            }
        };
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

        var shells = new HashSet<Projectile>();
        var flights = new List<(Projectile shell, Hitable target, float arrival)>();
        int nextMarker = 0;
        for (int frame = 1; Time.time < RunTime; frame++)
        {
            if (nextMarker < Timeline.Length && Time.time >= Timeline[nextMarker].time)
            {
                Console.WriteLine($"{Time.time,6:F1}s  music marker {Timeline[nextMarker].marker}");
                stage.Music.OnTimelineMarker(Timeline[nextMarker++].marker.ToString());
            }
            Engine.Step(FrameTime);

            foreach (var shell in UnityEngine.Object.FindObjectsOfType<Projectile>().Where(p => p.playerFired && shells.Add(p)))
            {
                shots++;
                var target = UnityEngine.Object.FindObjectsOfType<Hitable>()
                    .Where(h => h.CompareTag("Enemy") && Vector3.Distance(h.transform.position, shell.transform.position) < 150f)
                    .OrderBy(h => Vector3.Distance(h.transform.position, shell.transform.position)).FirstOrDefault();
                var speed = shell.GetComponent<Rigidbody>().velocity.magnitude;
                if (target != null && speed > 0f)
                {
                    flights.Add((shell, target, Time.time + Vector3.Distance(target.transform.position, shell.transform.position) / speed));
                }
            }
            foreach (var flight in flights.Where(f => Time.time >= f.arrival).ToList())
            {
                flights.Remove(flight);
                if (flight.shell != null && flight.target != null)
                {
                    var contact = new ContactPoint { point = flight.target.transform.position };
                    flight.shell.SendMessage("OnCollisionEnter", new Collision { collider = flight.target.GetComponent<Collider>(), contacts = new[] { contact } });
                }
            }

            if (frame % 300 == 0)
            {
                Console.WriteLine($"{Time.time,6:F1}s  distance {Player.DistanceOnPath:F0} m, speed {Player.Follower.speed:F1} m/s, shots {shots}, score {ScoreEvaluator.CurrentScore}, health {Player.Collision.PlayerHP:F0}");
            }
        }
        Console.WriteLine($"ran {RunTime:F0} s: distance {Player.DistanceOnPath:F0} m, enemies spawned {spawned}, main-gun shots {shots}, score {ScoreEvaluator.CurrentScore}, health {Player.Collision.PlayerHP:F0}, exceptions {exceptions}");
        return exceptions == 0 ? 0 : 1;
    }
}
