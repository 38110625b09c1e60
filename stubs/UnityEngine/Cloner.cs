// Stand-in for the Unity engine (UnityEngine): Object.Instantiate, cloning as Unity's serializer does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) return CloneAsset(original);

            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneHierarchy(src, map);
            clone.name = src.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);

            Transform t = clone.transform, st = src.transform;
            if (position.HasValue)
            {
                if (parent != null) t.SetParent(parent, false);
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (parent == null || worldSpace)
            {
                t.m_LocalPosition = st.position;
                t.m_LocalRotation = st.rotation;
                t.m_LocalScale = st.lossyScale;
                if (parent != null) t.SetParent(parent, true);
            }
            else t.SetParent(parent, false);

            if (parent == null || parent.gameObject.m_InScene)
            {
                JoinScene(clone);
                if (clone.activeInHierarchy) EngineState.Activate(clone);
            }
            return map[original];
        }

        private static void JoinScene(GameObject go)
        {
            go.m_InScene = true;
            EngineState.AddToScene(go);
            foreach (var child in go.transform.m_Children) JoinScene(child.gameObject);
        }

        private static GameObject CloneHierarchy(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, false) { m_ActiveSelf = src.m_ActiveSelf };
            Transform t = go.transform, st = src.transform;
            t.m_LocalPosition = st.m_LocalPosition;
            t.m_LocalRotation = st.m_LocalRotation;
            t.m_LocalScale = st.m_LocalScale;
            map[src] = go;
            map[st] = t;
            foreach (var c in src.m_Components)
                if (!(c is Transform) && !c.m_Destroyed) map[c] = go.AddComponentInternal(c.GetType());
            foreach (var child in st.m_Children)
            {
                if (child.m_Destroyed) continue;
                Transform ct = CloneHierarchy(child.gameObject, map).transform;
                ct.m_Parent = t;
                t.m_Children.Add(ct);
            }
            return go;
        }

        private static Object CloneAsset(Object original)
        {
            Object clone;
            if (original is Material m) clone = new Material(m);
            else
            {
                clone = (Object)CreateInstance(original.GetType());
                CopyFields(original, clone, new Dictionary<Object, Object>());
            }
            clone.name = original.name + "(Clone)";
            if (clone is ScriptableObject)
            {
                EngineState.Invoke(clone, "Awake");
                EngineState.Invoke(clone, "OnEnable");
            }
            return clone;
        }

        internal static object CreateInstance(Type t) =>
            t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in Serialization.Fields(src.GetType())) f.SetValue(dst, CloneValue(f.GetValue(src), map));
        }

        // Deep copy of a serialized value; references to objects inside the cloned hierarchy point at the clones.
        private static object CloneValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                // A null stays null here, while Unity's serializer turns a null array, List or
                // serializable class field into a new empty one.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return v;
                case Array a:
                {
                    var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), map), i);
                    return copy;
                }
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum) return v;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v) copy.Add(CloneValue(item, map));
                return copy;
            }
            if (t.IsValueType)
            {
                object copy = RuntimeHelpers.GetObjectValue(v);
                foreach (var f in Serialization.Fields(t))
                    if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum) f.SetValue(copy, CloneValue(f.GetValue(v), map));
                return copy;
            }
            // Nesting is copied to any depth here, while Unity's serializer stops at ten levels of
            // nested serializable classes.
            if (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t))
            {
                // The copy takes the value's runtime type, whereas Unity's serializer, without
                // SerializeReference, rebuilds the field's declared type and drops any subclass
                // data.
                object copy = CreateInstance(t);
                CopyFields(v, copy, map);
                return copy;
            }
            return v;
        }
    }
}
