/*
 * Takes garbage collection out of automatic mode for this object's lifetime: Start disables it or
 * switches to manual, Update then runs one incremental slice per frame unless halted, and
 * OnDestroy restores automatic mode.
 */
using UnityEngine;
using UnityEngine.Scripting;

public class GCControl : MonoBehaviour
{
    public bool haltSceneGC;
    public float msPerFrame = 0.2f;

    private ulong nanoPerFrame;

    private void Awake()
    {
        // E.g. the default 0.2 ms becomes 200,000 ns per slice.
        nanoPerFrame = (ulong)(msPerFrame * 1000 * 1000);
        GarbageCollector.incrementalTimeSliceNanoseconds = nanoPerFrame;
    }

    private void Start()
    {
        if(haltSceneGC)
            GarbageCollector.GCMode = GarbageCollector.Mode.Disabled;
        else
            GarbageCollector.GCMode = GarbageCollector.Mode.Manual;
    }

    private void Update()
    {
        if(GarbageCollector.isIncremental && !haltSceneGC)
            GarbageCollector.CollectIncremental(nanoPerFrame);
    }

    private void OnDestroy()
    {
        // The automatic mode is restored whenever collection is not already enabled.
        if (GarbageCollector.GCMode != GarbageCollector.Mode.Enabled)
            GarbageCollector.GCMode = GarbageCollector.Mode.Enabled;
    }
}
