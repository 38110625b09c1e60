// Stand-in for the Unity engine (UnityEngine): only what this project calls.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_InScene;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        // Objects made by the loader and by Instantiate join the scene only once they are filled in.
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            m_InScene = inScene;
            var t = new Transform();
            t.m_GameObject = this;
            m_Components.Add(t);
            if (inScene) EngineState.AddToScene(this);
        }

        public Transform transform => (Transform)m_Components[0];
        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (!m_ActiveSelf) return false;
                Transform p = transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public Scene scene => new Scene(m_InScene && !m_Destroyed ? EngineState.SceneName : null);

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            EngineState.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            Component c = AddComponentInternal(componentType);
            if (m_InScene && activeInHierarchy) EngineState.AwakeComponent(c);
            return c;
        }

        internal Component AddComponentInternal(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            // Unity's serializer never leaves a serializable class, list or array field null: it stores an empty one.
            foreach (var f in Serialization.Fields(componentType))
                if (!f.FieldType.IsValueType && !typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(c) == null)
                {
                    if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                    else if (f.FieldType.IsDefined(typeof(SerializableAttribute), false) || (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)))
                        f.SetValue(c, Cloner.CreateInstance(f.FieldType));
                }
            c.m_GameObject = this;
            m_Components.Add(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components)
                if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in m_Components)
                if (c is T t && !c.m_Destroyed) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var all = new List<T>();
            Collect(this, all, includeInactive, true);
            return all.Count > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var all = new List<T>();
            Collect(this, all, includeInactive, false);
            return all.ToArray();
        }

        // Depth first, the object itself always, children only when active unless includeInactive.
        private static bool Collect<T>(GameObject go, List<T> into, bool includeInactive, bool firstOnly)
        {
            // Unlike Unity, where a search with includeInactive false finds nothing on an inactive
            // object itself, this stub reads the object's own components whether or not it is
            // active, and only children are filtered by activeInHierarchy.
            foreach (var c in go.m_Components)
                if (c is T t && !c.m_Destroyed)
                {
                    into.Add(t);
                    if (firstOnly) return true;
                }
            foreach (var child in go.transform.m_Children)
            {
                if (!includeInactive && !child.gameObject.activeInHierarchy) continue;
                if (Collect(child.gameObject, into, includeInactive, firstOnly) && firstOnly) return true;
            }
            return false;
        }
    }
}
