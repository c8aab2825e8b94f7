namespace TheHunter.Common
{
    /// <summary>
    /// Whether the headset has VR and input focus, as the OVR focus events report it. The pause menu only opens
    /// while both are held.
    /// </summary>
    public static class HMDEvents
    {
        public static bool HasVrFocus { get; private set; } = true;
        public static bool HasInputFocus { get; private set; } = true;

        static HMDEvents()
        {
            OVRManager.VrFocusAcquired += () => HasVrFocus = true;
            OVRManager.VrFocusLost += () => HasVrFocus = false;
            OVRManager.InputFocusAcquired += () => HasInputFocus = true;
            OVRManager.InputFocusLost += () => HasInputFocus = false;
        }
    }
}

namespace TheHunter.Scripting.Player { }
