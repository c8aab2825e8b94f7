using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the game's tests: each starts from an empty scene at normal time, records the exceptions the engine logs
/// (as Unity would, the frame goes on) and fails on them when it ends.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly List<string> Exceptions = new List<string>();
    protected readonly List<string> Logs = new List<string>();

    protected GameTest()
    {
        foreach (var go in UnityEngine.Object.FindObjectsOfType<GameObject>(true))
        {
            if (go.transform.parent == null) UnityEngine.Object.DestroyImmediate(go);
        }
        Time.timeScale = 1f;
        // The engine's leftover fixed-step time and the game's statics an earlier test may have left behind.
        typeof(Engine).GetField("fixedAccumulator", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0f);
        UnityEngine.SceneManagement.SceneManager.LoadScene("");
        DataManager.saveData = new SaveData();
        Slomo.State = SlowMotionState.Normal;
        WaveHandler.ResetCheckpointWave();
        GameMenu.closeTriggered = Hand.menuOpen = Hand.HoldLock = false;
        MainGun.firingSlowdownUntil = 0f;
        ScoreEvaluator.ClearCheckpointStats();
        Application.logMessageReceived += Log;
    }

    void Log(string condition, string stackTrace, LogType type)
    {
        Logs.Add(condition);
        if (type == LogType.Exception) Exceptions.Add(condition + "\n" + stackTrace);
    }

    /// <summary>Steps frames of the given length for the given simulated seconds.</summary>
    protected static void Run(float seconds, float frame = 1f / 60f)
    {
        for (float t = 0f; t < seconds - frame / 2f; t += frame) Engine.Step(frame);
    }

    public virtual void Dispose()
    {
        Application.logMessageReceived -= Log;
        Assert.True(Exceptions.Count == 0, string.Join("\n", Exceptions));
    }
}
