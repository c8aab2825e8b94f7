// Stand-in for Unity's XR input: no headset or controller is attached here. A device keeps the feature values set on
// it (SetFeatureValue, the stand-in's way to move a controller) and reports them back; haptics are recorded.
using System.Collections.Generic;

namespace UnityEngine.XR
{
    public enum XRNode { LeftHand = 4, RightHand = 5 }

    public static class XRSettings
    {
        /// <summary>
        /// Fixed to the empty string in this stub, while Unity reports the name of the loaded XR
        /// device.
        /// </summary>
        public static string loadedDeviceName => "";
    }

    public struct InputFeatureUsage<T>
    {
        public string name { get; }
        public InputFeatureUsage(string usageName) => name = usageName;
    }

    public static class CommonUsages
    {
        public static readonly InputFeatureUsage<bool> userPresence = new InputFeatureUsage<bool>("UserPresence");
        public static readonly InputFeatureUsage<bool> isTracked = new InputFeatureUsage<bool>("IsTracked");
        public static readonly InputFeatureUsage<bool> primaryButton = new InputFeatureUsage<bool>("PrimaryButton");
        public static readonly InputFeatureUsage<bool> secondaryButton = new InputFeatureUsage<bool>("SecondaryButton");
        public static readonly InputFeatureUsage<bool> primary2DAxisClick = new InputFeatureUsage<bool>("Primary2DAxisClick");
        public static readonly InputFeatureUsage<bool> menuButton = new InputFeatureUsage<bool>("MenuButton");
        public static readonly InputFeatureUsage<float> trigger = new InputFeatureUsage<float>("Trigger");
        public static readonly InputFeatureUsage<float> grip = new InputFeatureUsage<float>("Grip");
        public static readonly InputFeatureUsage<Vector2> primary2DAxis = new InputFeatureUsage<Vector2>("Primary2DAxis");
        public static readonly InputFeatureUsage<Vector3> deviceVelocity = new InputFeatureUsage<Vector3>("DeviceVelocity");
        public static readonly InputFeatureUsage<Vector3> deviceAcceleration = new InputFeatureUsage<Vector3>("DeviceAcceleration");
    }

    public struct HapticCapabilities
    {
        public bool supportsImpulse { get; set; }
        public uint numChannels { get; set; }
    }

    public static class InputDevices
    {
        internal static readonly Dictionary<(XRNode, string), object> features = new Dictionary<(XRNode, string), object>();
        internal static readonly Dictionary<XRNode, (float amplitude, float duration)> impulses = new Dictionary<XRNode, (float, float)>();

        /// <summary>
        /// Always gives a device for the node here, whereas Unity gives an invalid device when
        /// nothing is connected.
        /// </summary>
        public static InputDevice GetDeviceAtXRNode(XRNode node) => new InputDevice(node);
    }

    public struct InputDevice
    {
        readonly XRNode node;
        internal InputDevice(XRNode node) => this.node = node;

        public bool TryGetFeatureValue<T>(InputFeatureUsage<T> usage, out T value)
        {
            bool found = InputDevices.features.TryGetValue((node, usage.name), out var v);
            value = found ? (T)v : default;
            return found;
        }

        public void SetFeatureValue<T>(InputFeatureUsage<T> usage, T value) => InputDevices.features[(node, usage.name)] = value;

        public bool TryGetHapticCapabilities(out HapticCapabilities capabilities)
        {
            // Always reports impulse support on one channel, while Unity asks the device.
            capabilities = new HapticCapabilities { supportsImpulse = true, numChannels = 1 };
            return true;
        }

        public void StopHaptics() => InputDevices.impulses.Remove(node);

        /// <summary>
        /// The channel is ignored and the call always returns true, while Unity returns false for a
        /// device that cannot take the impulse.
        /// </summary>
        public bool SendHapticImpulse(uint channel, float amplitude, float duration = 1f)
        {
            InputDevices.impulses[node] = (amplitude, duration);
            return true;
        }
    }
}
