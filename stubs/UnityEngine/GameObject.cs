// Stand-in for Unity's GameObject: components, tag, layer, active state and the finds by tag.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;

        /// <summary>
        /// Any string is accepted as a tag here. Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any value is kept here, whereas Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }

        // As in Unity, a RectTransform among the components takes the place of the Transform.
        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            foreach (var type in components)
                if (type != typeof(RectTransform)) AddComponent(type);
        }

        internal GameObject(string name, bool rect)
        {
            this.name = name;
            transform = (Transform)AddComponentUnawakened(rect ? typeof(RectTransform) : typeof(Transform));
            Engine.objects.Add(this);
        }

        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == activeSelfValue) return;
            if (value)
            {
                activeSelfValue = true;
                Engine.Activate(transform);
            }
            else
            {
                bool wasActive = activeInHierarchy;
                activeSelfValue = false;
                if (wasActive) Engine.Deactivate(transform);
            }
        }

        public bool CompareTag(string tag) => this.tag == tag;

        internal Component AddComponentUnawakened(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            Object.SetSerializedDefaults(component);
            component.gameObjectValue = this;
            components.Add(component);
            if (component is Behaviour) Engine.behaviours.Add((Behaviour)component);
            return component;
        }

        // Like Unity, the components a type requires (RequireComponent) are added first when missing.
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var requiredType in new[] { required.m_Type0, required.m_Type1 })
                    if (requiredType != null && GetComponent(requiredType) == null) AddComponent(requiredType);
            var component = AddComponentUnawakened(type);
            if (activeInHierarchy) Engine.Wake(component);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(components.OfType<T>()); }

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            Collect(transform, includeInactive, result);
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            found.AddRange(t.gameObject.components.OfType<T>());
            foreach (Transform child in t) Collect(child, includeInactive, found);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.activeInHierarchy ? t.gameObject.GetComponent<T>() : default;
                if (c != null) return c;
            }
            return default;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            // Messages reach the object's scripts even when it is inactive, whereas Unity sends
            // none to inactive objects.
            foreach (var b in components.OfType<MonoBehaviour>().ToList())
                received |= Engine.Send(b, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.objects.Where(o => !o.destroyed && o.activeInHierarchy && o.tag == tag).ToArray();
        /// <summary>
        /// Only a whole-name match counts here. Unity also accepts a slash-separated path through
        /// the hierarchy.
        /// </summary>
        public static GameObject Find(string name) =>
            Engine.objects.FirstOrDefault(o => !o.destroyed && o.activeInHierarchy && o.name == name);
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
