/*
 * Adds a component of the original's runtime type to the destination and copies every public field
 * across by reflection; properties aren't copied.
 */
using System.Reflection;
using UnityEngine;

public class ComponentUtil : MonoBehaviour
{
    public static T CopyComponent<T>(T original, GameObject destination) where T : Component
    {
        System.Type type = original.GetType();
        var dst = destination.AddComponent(type) as Component;
        FieldInfo[] fields = type.GetFields();

        foreach (var field in fields)
        {
            field.SetValue(dst, field.GetValue(original));
        }
        return dst as T;
    }
}
