// Stand-in for the Oculus Integration's OVRManager: the app keeps input focus, so the focus events never fire, and
// the display takes recentre requests.
using System;

public static class OVRManager
{
    public static event Action InputFocusAcquired { add { } remove { } }
    public static event Action InputFocusLost { add { } remove { } }
    public static event Action VrFocusAcquired { add { } remove { } }
    public static event Action VrFocusLost { add { } remove { } }

    public static bool hasInputFocus => true;

    public static readonly OVRDisplay display = new OVRDisplay();
}

public class OVRDisplay
{
    public void RecenterPose() { }
}
