// The stand-in engine's player loop: Unity runs it, here the host calls Engine.RunFrame. Each frame:
// next-frame work, Start, Update, coroutines, per-frame hooks (tweens), LateUpdate, the
// canvas rebuild, end-of-frame coroutines, then the destroys queued during the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<Object> s_destroyQueue = new List<Object>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static List<Action> s_nextFrame = new List<Action>();
        static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
        static readonly object s_lock = new object();

        /// <summary>Runs after every behaviour's Update, with the frame's delta time (tween engines hook here).</summary>
        public static event Action<float> onUpdate;
        /// <summary>Runs after LateUpdate: canvases lay out and graphics rebuild their meshes.</summary>
        public static event Action onCanvasRebuild;
        /// <summary>Raised by Engine.Reset so that stand-ins drop their static state.</summary>
        public static event Action onReset;

        /// <summary>Runs one frame of <paramref name="deltaTime"/> seconds.</summary>
        public static void RunFrame(float deltaTime)
        {
            Time.Advance(deltaTime);
            List<Action> due;
            lock (s_lock) { due = s_nextFrame; s_nextFrame = new List<Action>(); }
            foreach (Action a in due) Guard(a);
            List<Behaviour> live = LiveBehaviours();
            foreach (Behaviour b in live)
                if (!b.m_started && b.isActiveAndEnabled && !b.m_destroyed)
                {
                    b.m_started = true;
                    Call(b, "Start");
                }
            foreach (Behaviour b in live)
                if (b.m_started && b.isActiveAndEnabled && !b.m_destroyed) Call(b, "Update");
            ResumeCoroutines(false);
            onUpdate?.Invoke(deltaTime);
            foreach (Behaviour b in LiveBehaviours())
                if (b.m_started && b.isActiveAndEnabled && !b.m_destroyed) Call(b, "LateUpdate");
            onCanvasRebuild?.Invoke();
            ResumeCoroutines(true);
            ProcessDestroys();
            Input.EndFrame();
        }

        /// <summary>Destroys every object and clears time, queues and hooks' state: a new empty scene.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_objects.ToArray())
                if (go.transform.parent == null) DestroyGameObject(go);
            s_objects.Clear();
            s_destroyQueue.Clear();
            s_coroutines.Clear();
            lock (s_lock) s_nextFrame.Clear();
            Time.ResetClock();
            onReset?.Invoke();
        }

        /// <summary>Runs <paramref name="action"/> at the start of the next frame; callable from any thread.</summary>
        public static void NextFrame(Action action) { lock (s_lock) s_nextFrame.Add(action); }

        internal static void Register(GameObject go) { s_objects.Add(go); }

        /// <summary>Takes an object out of the scene (an asset bundle's prefab lives outside it until instantiated).</summary>
        internal static void Unregister(GameObject go) { s_objects.Remove(go); }

        internal static IEnumerable<GameObject> AllGameObjects() { return s_objects.ToArray(); }

        internal static IEnumerable<Object> AllObjects(Type type, bool includeInactive)
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if (go.m_destroyed || !includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.m_components.ToArray())
                    if (type.IsInstanceOfType(c) && !c.m_destroyed && (includeInactive || !(c is Behaviour b) || b.enabled)) yield return c;
            }
        }

        static List<Behaviour> LiveBehaviours()
        {
            List<Behaviour> list = new List<Behaviour>();
            foreach (GameObject go in s_objects)
                if (!go.m_destroyed)
                    foreach (Component c in go.m_components)
                        if (c is Behaviour b) list.Add(b);
            return list;
        }

        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Calls a message method (Awake, Start, Update, ...) that the component's class declares, public or not.</summary>
        internal static void Call(Component c, string method)
        {
            MethodInfo m = FindMethod(c.GetType(), method);
            if (m == null) return;
            try
            {
                object r = m.Invoke(c, null);
                if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static MethodInfo FindMethod(Type type, string method)
        {
            string key = type.AssemblyQualifiedName + ":" + method;
            MethodInfo m;
            if (s_methods.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && m == null && t != typeof(Component); t = t.BaseType)
                m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            s_methods[key] = m;
            return m;
        }

        internal static void Awaken(Behaviour b)
        {
            if (!b.m_awoken)
            {
                b.m_awoken = true;
                Call(b, "Awake");
            }
            RefreshEnabled(b);
        }

        internal static void RefreshEnabled(Behaviour b)
        {
            if (b.m_destroyed || !b.m_awoken) return;
            bool want = b.isActiveAndEnabled;
            if (want == b.m_enableCalled) return;
            b.m_enableCalled = want;
            Call(b, want ? "OnEnable" : "OnDisable");
        }

        /// <summary>Brings every behaviour under <paramref name="go"/> in line with whether its object is active.</summary>
        internal static void RefreshActive(GameObject go)
        {
            bool active = go.activeInHierarchy;
            foreach (Component c in go.m_components.ToArray())
            {
                if (!(c is Behaviour b)) continue;
                if (active) Awaken(b);
                else RefreshEnabled(b);
            }
            if (!active) StopCoroutines(go);
            Transform t = go.transform;
            for (int i = 0; i < t.childCount; i++)
            {
                GameObject child = t.GetChild(i).gameObject;
                if (child.activeSelf) RefreshActive(child);
            }
        }

        internal static void QueueDestroy(Object obj) { s_destroyQueue.Add(obj); }

        static void ProcessDestroys()
        {
            while (s_destroyQueue.Count > 0)
            {
                Object[] batch = s_destroyQueue.ToArray();
                s_destroyQueue.Clear();
                foreach (Object o in batch)
                    if (!o.m_destroyed) o.DestroyNow();
            }
        }

        internal static void DestroyComponent(Component c)
        {
            // Destroying a Transform is ignored here without a word; Unity also keeps it, but logs
            // an error that only its GameObject can be destroyed.
            if (c.m_destroyed || c is Transform) return;
            if (c is Behaviour b)
            {
                if (b.m_enableCalled) { b.m_enableCalled = false; Call(b, "OnDisable"); }
                if (b.m_awoken) Call(b, "OnDestroy");
                if (b is MonoBehaviour mb) StopCoroutines(mb);
            }
            // No RequireComponent dependency is checked first: Unity refuses, with an error, to
            // destroy a component that another component on the same object requires, while this
            // stub removes it anyway.
            c.m_destroyed = true;
            c.gameObject.m_components.Remove(c);
        }

        internal static void DestroyGameObject(GameObject go)
        {
            if (go.m_destroyed) return;
            Transform t = go.transform;
            foreach (Component c in go.m_components.ToArray())
                if (c is Behaviour b && b.m_enableCalled) { b.m_enableCalled = false; Call(b, "OnDisable"); }
            foreach (Component c in go.m_components.ToArray())
            {
                if (c is Behaviour b && b.m_awoken) Call(b, "OnDestroy");
                if (c is MonoBehaviour mb) StopCoroutines(mb);
            }
            for (int i = t.childCount - 1; i >= 0; i--) DestroyGameObject(t.GetChild(i).gameObject);
            foreach (Component c in go.m_components) c.m_destroyed = true;
            go.m_destroyed = true;
            t.DetachFromParent();
            s_objects.Remove(go);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            Step(co);
            if (!co.done) s_coroutines.Add(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_coroutines) if (co.owner == (object)owner) co.stopped = true;
        }

        static void StopCoroutines(GameObject go)
        {
            foreach (Coroutine co in s_coroutines) if (co.owner.m_gameObject == go) co.stopped = true;
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (co.done || co.stopped) continue;
                if (co.owner.m_destroyed || !co.owner.gameObject.activeInHierarchy) { co.stopped = true; continue; }
                // A yielded value other than the three kinds tested below, including a Coroutine,
                // resumes the routine on the next frame here, whereas Unity holds a routine that
                // yields a Coroutine until that one has finished.
                object w = co.waitFor;
                bool ready;
                if (w is WaitForEndOfFrame) ready = endOfFrame;
                else if (endOfFrame) ready = false;
                else if (w is WaitForSeconds) ready = Time.time >= co.wakeTime;
                else if (w is AsyncOperation op) ready = op.isDone;
                else ready = true;
                if (ready) Step(co);
            }
            s_coroutines.RemoveAll(c => c.done || c.stopped);
        }

        static void Step(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (!more) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitFor = y;
                if (y is WaitForSeconds ws) co.wakeTime = Time.time + ws.seconds;
                return;
            }
            co.done = true;
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }

        internal static void Advance(float dt) { deltaTime = dt; time += dt; }
        internal static void ResetClock() { time = 0f; deltaTime = 0f; }
    }
}
