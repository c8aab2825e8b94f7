// Stand-in for the Oculus Integration's OVRManager: input and VR focus, which a test or host changes with the
// stand-in's hooks SetInputFocus and SetVrFocus, and the display, which counts recentre requests.
using System;

public static class OVRManager
{
    public static event Action InputFocusAcquired;
    public static event Action InputFocusLost;
    public static event Action VrFocusAcquired;
    public static event Action VrFocusLost;

    public static bool hasInputFocus { get; private set; } = true;
    public static bool hasVrFocus { get; private set; } = true;

    public static readonly OVRDisplay display = new OVRDisplay();

    /// <summary>Raises InputFocusAcquired or InputFocusLost when the focus changes.</summary>
    public static void SetInputFocus(bool focus)
    {
        if (focus == hasInputFocus)
            return;
        hasInputFocus = focus;
        (focus ? InputFocusAcquired : InputFocusLost)?.Invoke();
    }

    /// <summary>Raises VrFocusAcquired or VrFocusLost when the focus changes.</summary>
    public static void SetVrFocus(bool focus)
    {
        if (focus == hasVrFocus)
            return;
        hasVrFocus = focus;
        (focus ? VrFocusAcquired : VrFocusLost)?.Invoke();
    }
}

public class OVRDisplay
{
    public int RecenterCount { get; private set; }

    public void RecenterPose() { RecenterCount++; }
}
