// Stand-in for the Oculus Integration's OVRInput: reads controller state that a test or host sets with the
// stand-in's hook Set(control, controller, value); no controller reports its position tracked; vibration is kept as
// it is set.
using System.Collections.Generic;
using UnityEngine;

public static class OVRInput
{
    public enum Button { None, One, Two, PrimaryThumbstick }
    public enum Axis1D { None, PrimaryIndexTrigger, PrimaryHandTrigger }
    public enum Axis2D { None, PrimaryThumbstick }
    public enum Controller { None, LTouch, RTouch }

    static readonly Dictionary<(object, Controller), object> state = new();

    static T Read<T>(object control, Controller controller) =>
        state.TryGetValue((control, controller), out object value) ? (T)value : default;

    public static bool Get(Button button, Controller controller) => Read<bool>(button, controller);
    public static float Get(Axis1D axis, Controller controller) => Read<float>(axis, controller);
    public static Vector2 Get(Axis2D axis, Controller controller) => Read<Vector2>(axis, controller);
    public static bool GetControllerPositionTracked(Controller controller) => false;

    public static void Set(Button button, Controller controller, bool value) => state[(button, controller)] = value;
    public static void Set(Axis1D axis, Controller controller, float value) => state[(axis, controller)] = value;
    public static void Set(Axis2D axis, Controller controller, Vector2 value) => state[(axis, controller)] = value;

    public static void SetControllerVibration(float frequency, float amplitude, Controller controller) =>
        state[("vibration", controller)] = (frequency, amplitude);
}
