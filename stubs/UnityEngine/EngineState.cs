// Stand-in for the Unity engine (UnityEngine): the engine's scene, lifecycle, coroutine and destroy bookkeeping.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class EngineState
    {
        internal static string SceneName = "Scene";
        private static readonly List<GameObject> s_Scene = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<(Object obj, float time)> s_PendingDestroys = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Reset(string sceneName)
        {
            SceneName = sceneName;
            s_Scene.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_PendingDestroys.Clear();
        }

        internal static void AddToScene(GameObject go) => s_Scene.Add(go);

        // --- Lifecycle messages, found by name whatever the access modifier, walking base classes.

        private static MethodInfo FindMethod(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out var m)) return m;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                m = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
            s_Methods[(type, name)] = m;
            return m;
        }

        internal static void Invoke(Object target, string message)
        {
            MethodInfo m = FindMethod(target.GetType(), message);
            if (m == null) return;
            try
            {
                object result = m.Invoke(target, null);
                // Any message that returns an IEnumerator is run as a coroutine here, while Unity
                // accepts that for Start but reports an error for Update.
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        internal static void AwakeComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (!mb.m_Awoken)
                {
                    mb.m_Awoken = true;
                    s_Behaviours.Add(mb);
                    Invoke(mb, "Awake");
                }
                if (mb.enabled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy) Invoke(mb, "OnEnable");
            }
            else c.OnEngineAwake();
        }

        // Runs Awake/OnEnable (or OnDisable) on the part of the hierarchy whose activeInHierarchy changed.
        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (!go.m_InScene || go.m_Destroyed) return;
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            if (now) Activate(go);
            else Deactivate(go);
        }

        internal static void Activate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                AwakeComponent(c);
            }
            foreach (var child in go.transform.m_Children.ToArray())
                if (child.gameObject.m_ActiveSelf && go.activeInHierarchy) Activate(child.gameObject);
        }

        private static void Deactivate(GameObject go)
        {
            foreach (var child in go.transform.m_Children.ToArray())
                if (child.gameObject.m_ActiveSelf) Deactivate(child.gameObject);
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed)
                {
                    StopCoroutines(mb, null, null);
                    if (mb.enabled) Invoke(mb, "OnDisable");
                }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb.m_Awoken || mb.m_Destroyed || !mb.gameObject.activeInHierarchy) return;
            Invoke(mb, mb.enabled ? "OnEnable" : "OnDisable");
        }

        private static bool Runs(MonoBehaviour mb) => !mb.m_Destroyed && mb.enabled && mb.gameObject.activeInHierarchy;

        /// <summary>
        /// Only Start and Update are sent here, while Unity also sends FixedUpdate and LateUpdate.
        /// </summary>
        internal static void StartAndUpdate()
        {
            var snapshot = s_Behaviours.ToArray();
            foreach (var mb in snapshot)
                if (!mb.m_Started && Runs(mb))
                {
                    mb.m_Started = true;
                    Invoke(mb, "Start");
                }
            foreach (var mb in snapshot)
                if (mb.m_Started && Runs(mb)) Invoke(mb, "Update");
        }

        // --- Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.m_Destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Routine = routine };
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        private static void Advance(Coroutine co)
        {
            co.m_WaitingOn = null;
            bool more;
            try { more = co.m_Routine.MoveNext(); }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (!more || co.m_Done)
            {
                Finish(co);
                return;
            }
            co.m_ResumeFrame = Time.frameCount + 1;
            co.m_ResumeTime = 0f;
            // Any other yielded value just waits one frame here, so WaitForEndOfFrame and
            // WaitForFixedUpdate get none of the timing Unity gives them.
            switch (co.m_Routine.Current)
            {
                case WaitForSeconds w: co.m_ResumeTime = Time.time + w.m_Seconds; break;
                case Coroutine inner: co.m_WaitingOn = inner; break;
                case IEnumerator nested: co.m_WaitingOn = StartCoroutine(co.m_Owner, nested); break;
            }
        }

        private static void Finish(Coroutine co)
        {
            co.m_Done = true;
            s_Coroutines.Remove(co);
        }

        internal static void RunCoroutines()
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                bool ready = co.m_WaitingOn != null
                    ? co.m_WaitingOn.m_Done
                    : Time.frameCount >= co.m_ResumeFrame && Time.time >= co.m_ResumeTime;
                if (ready) Advance(co);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Coroutine co, IEnumerator routine)
        {
            foreach (var c in s_Coroutines.ToArray())
                if (c.m_Owner == owner && (co == null || c == co) && (routine == null || c.m_Routine == routine)) Finish(c);
        }

        // --- Destroy

        internal static void ScheduleDestroy(Object obj, float delay) => s_PendingDestroys.Add((obj, Time.time + delay));

        internal static void RunDestroys()
        {
            foreach (var entry in s_PendingDestroys.ToArray())
                if (entry.time <= Time.time)
                {
                    s_PendingDestroys.Remove(entry);
                    if (!entry.obj.m_Destroyed) DestroyNow(entry.obj);
                }
        }

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject go:
                    DestroyHierarchy(go);
                    go.transform.m_Parent?.m_Children.Remove(go.transform);
                    go.transform.m_Parent = null;
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not allowed.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    c.gameObject.m_Components.Remove(c);
                    break;
                default:
                    // A ScriptableObject is only marked destroyed here, while Unity also sends it
                    // OnDisable and OnDestroy.
                    obj.m_Destroyed = true;
                    break;
            }
        }

        private static void DestroyHierarchy(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray()) DestroyComponent(c);
            foreach (var child in go.transform.m_Children.ToArray()) DestroyHierarchy(child.gameObject);
            go.m_Destroyed = true;
            go.transform.m_Destroyed = true;
            s_Scene.Remove(go);
        }

        private static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour mb && mb.m_Awoken)
            {
                StopCoroutines(mb, null, null);
                if (mb.enabled && mb.gameObject.activeInHierarchy) Invoke(mb, "OnDisable");
                Invoke(mb, "OnDestroy");
                s_Behaviours.Remove(mb);
            }
            c.m_Destroyed = true;
        }

        // --- Find

        internal static List<Object> FindObjects(Type type, bool includeInactive)
        {
            // Only scene objects and their components are searched here, while Unity's
            // FindObjectsOfType also returns loaded assets such as ScriptableObject instances.
            var result = new List<Object>();
            foreach (var go in s_Scene)
            {
                if (go.m_Destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) result.Add(go);
                foreach (var c in go.m_Components)
                    if (type.IsInstanceOfType(c) && !c.m_Destroyed) result.Add(c);
            }
            return result;
        }
    }
}
