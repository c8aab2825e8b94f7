// Stand-in for Unity's UnityEngine.Object: names, instance ids, Instantiate/Destroy/Find, and Unity's null for destroyed objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int instanceId = ++nextId;
        string objectName = "";
        /// <summary>
        /// A destroyed object equals null and converts to false, but its members still work here.
        /// In Unity most members of a destroyed object throw.
        /// </summary>
        internal bool destroyed;

        public string name
        {
            get => this is Component c && c.gameObject is GameObject go ? go.name : objectName;
            set { if (this is Component c) c.gameObject.name = value; else objectName = value; }
        }

        public int GetInstanceID() => instanceId;

        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override int GetHashCode() => instanceId;

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        /// <summary>
        /// Does nothing here, whereas Unity keeps the object alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Find(typeof(T), false).Cast<T>().ToArray();
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => Engine.Find(typeof(T), includeInactive).Cast<T>().ToArray();

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original, position, rotation, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var (clone, go) = Clone(original);
            go.transform.SetParent(parent, false);
            go.transform.SetPositionAndRotation(position, rotation);
            Engine.Activate(go.transform);
            return clone;
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            var (clone, go) = Clone(original);
            var source = ((original as GameObject)?.transform ?? (original as Component)?.transform);
            go.transform.SetParent(parent, false);
            if (parent != null && instantiateInWorldSpace) go.transform.SetPositionAndRotation(source.position, source.rotation);
            Engine.Activate(go.transform);
            return clone;
        }

        // Copies a GameObject hierarchy the way Unity deserialises a prefab: every component is created anew and gets the
        // serialised fields of its original; references into the copied hierarchy point at the copies.
        static (T, GameObject) Clone<T>(T original) where T : Object
        {
            // Only GameObjects and Components can be copied here. Unity also instantiates other
            // objects, such as ScriptableObjects and materials.
            if (original is not GameObject && original is not Component)
                throw new ArgumentException("Instantiate: only GameObjects and Components can be copied here.");
            var root = (original as GameObject) ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CopyObjects(root.transform, null, map);
            foreach (var pair in map)
                if (pair.Key is Component c && c is not Transform)
                    CopyFields(c, (Component)pair.Value, map);
            copy.name = root.name + "(Clone)";
            return ((T)map[original], copy);
        }

        static GameObject CopyObjects(Transform source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.gameObject.name, source is RectTransform) { tag = source.gameObject.tag, layer = source.gameObject.layer };
            go.activeSelfValue = source.gameObject.activeSelf;
            map[source.gameObject] = go;
            map[source] = go.transform;
            go.transform.SetParent(parent, false);
            go.transform.localPosition = source.localPosition;
            go.transform.localRotation = source.localRotation;
            go.transform.localScale = source.localScale;
            foreach (var c in source.gameObject.components)
                if (c is not Transform)
                {
                    var clone = go.AddComponentUnawakened(c.GetType());
                    if (c is Behaviour b) ((Behaviour)clone).enabledValue = b.enabled;
                    map[c] = clone;
                }
            foreach (Transform child in source) CopyObjects(child, go.transform, map);
            return go;
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (var type = source.GetType(); type != null && type != typeof(Object) && type != typeof(object); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) f.SetValue(target, CopyValue(f.GetValue(source), f.GetValue(target), map));
        }

        // As deserialisation does in Unity, serialised arrays, lists, strings, events and serialisable classes are
        // never null: a field left null gets an empty one.
        internal static void SetSerializedDefaults(object target, int depth = 0)
        {
            if (depth > 7) return;
            for (var type = target.GetType(); type != null && type != typeof(Object) && type != typeof(object); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f) || f.GetValue(target) != null || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                    var t = f.FieldType;
                    if (t == typeof(string)) f.SetValue(target, "");
                    else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                    else if (!t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null && !t.IsValueType)
                    {
                        var value = Activator.CreateInstance(t);
                        if (t.Namespace?.StartsWith("UnityEngine") != true) SetSerializedDefaults(value, depth + 1);
                        f.SetValue(target, value);
                    }
                }
        }

        static bool IsSerialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType);

        /// <summary>
        /// Every type in a UnityEngine namespace counts as serialisable here, whereas Unity
        /// serialises only its supported built-in types.
        /// </summary>
        static bool IsSerializable(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || t.Namespace?.StartsWith("UnityEngine") == true || typeof(Object).IsAssignableFrom(t)
            || (t.IsArray && IsSerializable(t.GetElementType()))
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0]))
            || (t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace?.StartsWith("System") != true && !typeof(Delegate).IsAssignableFrom(t));

        static object CopyValue(object value, object fresh, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Events.UnityEventBase events:
                    var copied = (Events.UnityEventBase)(fresh ?? Activator.CreateInstance(value.GetType()));
                    copied.CopyCalls(events, o => map.TryGetValue(o, out var m) ? m : o);
                    return copied;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(CopyValue(array.GetValue(i), null, map), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(CopyValue(item, null, map));
                    return newList;
            }
            var type = value.GetType();
            if (type.IsValueType || type == typeof(string) || type.Namespace?.StartsWith("UnityEngine") == true) return value;
            var copy = Activator.CreateInstance(type, true);
            CopyFields(value, copy, map);
            return copy;
        }
    }
}
