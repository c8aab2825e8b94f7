// Stand-in for Unity's player loop: the scene's objects, the messages Unity sends by name, coroutines and destruction.
// Engine.Step(deltaTime), one of the host-side additions the README lists, advances one frame (fixed updates, Update,
// coroutines, LateUpdate, end of frame) by the given unscaled seconds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object target, float time)> destroying = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static float fixedAccumulator;

        public static void Step(float deltaTime)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            Time.unscaledTime += deltaTime;
            // Real time here moves forward only by the given step. Unity advances it by the wall
            // clock.
            Time.realtimeSinceStartup += deltaTime;
            Time.frameDeltaTime = deltaTime * Time.timeScale;
            Time.time += Time.frameDeltaTime;

            // Unity caps a frame's delta time by Time.maximumDeltaTime. Nothing caps it here, so
            // one long step runs every fixed update that fits in it.
            fixedAccumulator += Time.frameDeltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.fixedTime += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                try
                {
                    RunStarts();
                    Broadcast("FixedUpdate");
                }
                finally { Time.inFixedStep = false; }
            }

            RunStarts();
            Broadcast("Update");
            foreach (var co in coroutines.ToList())
                if (co.running && Ready(co)) Advance(co);
            Broadcast("LateUpdate");

            foreach (var (target, _) in destroying.Where(d => d.time <= Time.time).ToList())
            {
                destroying.RemoveAll(d => ReferenceEquals(d.target, target));
                DestroyNow(target);
            }
        }

        static bool Updating(Behaviour b) => b.started && b.enabledValue && !b.destroyed && b.gameObject.activeInHierarchy;

        static void RunStarts()
        {
            foreach (var b in behaviours.ToList())
                if (!b.started && b.awoken && b.enabledValue && !b.destroyed && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    if (b is MonoBehaviour m) Send(m, "Start");
                }
        }

        static void Broadcast(string message)
        {
            foreach (var b in behaviours.ToList())
                if (b is MonoBehaviour m && Updating(b)) Send(m, message);
        }

        static MethodInfo Message(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                if (found != null) break;
            }
            return messages[(type, name)] = found;
        }

        // Calls a message on a behaviour the way Unity does: by name, public or not; an IEnumerator result runs as a
        // coroutine; an exception is logged and the frame goes on.
        internal static bool Send(MonoBehaviour target, string name, object argument = null)
        {
            var method = Message(target.GetType(), name);
            if (method == null) return false;
            try
            {
                var result = method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { argument });
                // Any message may run as a coroutine here, including Awake, OnEnable, Update,
                // FixedUpdate and LateUpdate. Unity rejects those as coroutines.
                if (result is IEnumerator routine) target.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        internal static void Wake(Component component)
        {
            if (component is not Behaviour b || b.awoken || b.destroyed) return;
            b.awoken = true;
            if (b is MonoBehaviour m) Send(m, "Awake");
            if (b.enabledValue && !b.destroyed && b.gameObject.activeInHierarchy) Enable(b);
        }

        internal static void Enable(Behaviour b)
        {
            if (b.onEnableCalled) return;
            b.onEnableCalled = true;
            if (b is MonoBehaviour m) Send(m, "OnEnable");
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.onEnableCalled) return;
            b.onEnableCalled = false;
            if (b is MonoBehaviour m) Send(m, "OnDisable");
        }

        // The sub-hierarchy under root has just become active: wake or enable what it holds.
        internal static void Activate(Transform root)
        {
            if (!root.gameObject.activeInHierarchy) return;
            foreach (var c in root.gameObject.components.ToList())
            {
                if (c is not Behaviour b || b.destroyed || !root.gameObject.activeInHierarchy) continue;
                if (!b.awoken) Wake(b);
                else if (b.enabledValue) Enable(b);
            }
            foreach (Transform child in root) Activate(child);
        }

        // The sub-hierarchy under root has just become inactive: disable what it holds and stop its coroutines.
        internal static void Deactivate(Transform root)
        {
            foreach (var c in root.gameObject.components.ToList())
                if (c is Behaviour b)
                {
                    Disable(b);
                    coroutines.RemoveAll(co => co.owner == b);
                }
            foreach (Transform child in root)
                if (child.gameObject.activeSelf) Deactivate(child);
        }

        internal static void Destroy(Object target, float t)
        {
            if (target is null) return;
            destroying.Add((target, Time.time + t));
        }

        internal static void DestroyNow(Object target)
        {
            // A Transform, or any Object that is neither a GameObject nor a Component, is only
            // marked destroyed here. Unity refuses to destroy a Transform and logs an error
            // instead.
            if (target is null || target.destroyed) return;
            if (target is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go.transform);
                go.transform.parent?.children.Remove(go.transform);
                Remove(go);
            }
            else if (target is Component c && c is not Transform)
            {
                if (c is Behaviour b) Disable(b);
                Remove(c);
                c.gameObject.components.Remove(c);
            }
            else target.destroyed = true;
        }

        static void Remove(GameObject go)
        {
            foreach (Transform child in go.transform) Remove(child.gameObject);
            foreach (var c in go.components.ToList()) Remove(c);
            go.destroyed = true;
            objects.Remove(go);
        }

        static void Remove(Component c)
        {
            if (c is Behaviour b)
            {
                coroutines.RemoveAll(co => co.owner == b);
                behaviours.Remove(b);
                if (b.awoken && b is MonoBehaviour m) Send(m, "OnDestroy");
            }
            c.destroyed = true;
        }

        internal static IEnumerable<Object> Find(Type type, bool includeInactive)
        {
            var live = objects.Where(o => includeInactive || o.activeInHierarchy).ToList();
            return type == typeof(GameObject) ? live : live.SelectMany(o => o.components).Where(type.IsInstanceOfType);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        /// <summary>
        /// Any other yielded value, such as an AsyncOperation, resumes on the next frame after
        /// Update. Unity would wait for the operation to finish.
        /// </summary>
        static bool Ready(Coroutine co) => co.waiting switch
        {
            _ when co.frame == Time.frameCount => false,
            WaitForSeconds => Time.time >= co.resumeAt,
            CustomYieldInstruction c => !c.keepWaiting,
            Coroutine other => !other.running,

            _ => true,
        };

        static void Advance(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                    co.stack.Clear();
                    break;
                }
                if (!co.running) return;
                if (!more) { co.stack.Pop(); continue; }
                if (top.Current is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waiting = top.Current;
                co.frame = Time.frameCount;
                if (co.waiting is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                return;
            }
            coroutines.Remove(co);
        }
    }
}
