// Stand-in only (no Unity counterpart): reads the Host's setup JSON into assets, prefabs and scene objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal sealed class SetupLoader
    {
        private static Dictionary<string, Type> s_Types;
        private readonly Dictionary<string, Object> m_Assets = new Dictionary<string, Object>();
        private readonly Dictionary<string, GameObject> m_Prefabs = new Dictionary<string, GameObject>();
        private readonly Dictionary<string, GameObject> m_Objects = new Dictionary<string, GameObject>();
        private readonly Dictionary<string, GameObject> m_AnyByName = new Dictionary<string, GameObject>();
        private readonly List<GameObject> m_SceneRoots = new List<GameObject>();
        private readonly List<(object target, JsonElement fields)> m_Pending = new List<(object, JsonElement)>();

        internal void Load(JsonElement root)
        {
            foreach (var e in Items(root, "assets"))
            {
                Type type = FindType(Str(e, "type"));
                if (!typeof(Object).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type))
                    throw new InvalidDataException("asset type " + type.FullName + " is not an asset (UnityEngine.Object) type");
                var asset = (Object)Cloner.CreateInstance(type);
                asset.name = Str(e, "name");
                m_Assets[asset.name] = asset;
                if (e.TryGetProperty("fields", out var f)) m_Pending.Add((asset, f));
            }
            foreach (var e in Items(root, "prefabs"))
            {
                GameObject go = Create(e, null, false);
                m_Prefabs[go.name] = go;
            }
            foreach (var e in Items(root, "objects"))
            {
                GameObject go = Create(e, null, true);
                m_Objects[go.name] = go;
                m_SceneRoots.Add(go);
            }
            foreach (var (target, fields) in m_Pending) SetFields(target, fields);
            foreach (var asset in m_Assets.Values)
                if (asset is ScriptableObject)
                {
                    EngineState.Invoke(asset, "Awake");
                    EngineState.Invoke(asset, "OnEnable");
                }
            foreach (var go in m_SceneRoots)
                if (go.activeSelf && !go.m_Destroyed) EngineState.Activate(go);
        }

        private static IEnumerable<JsonElement> Items(JsonElement root, string name) =>
            root.TryGetProperty(name, out var list) ? list.EnumerateArray() : (IEnumerable<JsonElement>)Array.Empty<JsonElement>();

        private static string Str(JsonElement e, string name) =>
            e.TryGetProperty(name, out var v) ? v.GetString() : throw new InvalidDataException("missing \"" + name + "\" in " + e);

        private GameObject Create(JsonElement e, Transform parent, bool inScene)
        {
            string name = e.TryGetProperty("name", out var n) ? n.GetString() : "GameObject";
            var go = new GameObject(name, inScene);
            if (e.TryGetProperty("active", out var a)) go.m_ActiveSelf = a.GetBoolean();
            Transform t = go.transform;
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
            }
            if (e.TryGetProperty("position", out var p)) t.m_LocalPosition = (Vector3)ReadValue(p, typeof(Vector3));
            if (e.TryGetProperty("rotation", out var r)) t.m_LocalRotation = (Quaternion)ReadValue(r, typeof(Quaternion));
            if (e.TryGetProperty("scale", out var s)) t.m_LocalScale = (Vector3)ReadValue(s, typeof(Vector3));
            m_AnyByName.TryAdd(name, go);
            foreach (var c in Items(e, "components"))
            {
                Type type = FindType(Str(c, "type"));
                if (!typeof(Component).IsAssignableFrom(type))
                    throw new InvalidDataException("component type " + type.FullName + " is not a Component");
                Component comp = type == typeof(Transform) ? t : go.AddComponentInternal(type);
                if (c.TryGetProperty("fields", out var f)) m_Pending.Add((comp, f));
            }
            foreach (var child in Items(e, "children")) Create(child, t, inScene);
            return go;
        }

        internal Object Lookup(string path)
        {
            string[] parts = path.Split('/');
            Object found = m_Objects.TryGetValue(parts[0], out var o) ? o
                : m_Prefabs.TryGetValue(parts[0], out var p) ? p
                : m_Assets.TryGetValue(parts[0], out var a) ? a
                : m_AnyByName.TryGetValue(parts[0], out var any) ? any : null;
            if (found == null || parts.Length == 1) return found;
            Transform child = (found as GameObject)?.transform.Find(path.Substring(parts[0].Length + 1));
            return child == null ? null : child.gameObject;
        }

        private object Resolve(string path, Type t)
        {
            Object o = Lookup(path) ?? throw new InvalidDataException("no asset, prefab or object named '" + path + "'");
            if (t.IsInstanceOfType(o)) return o;
            GameObject go = o as GameObject ?? (o as Component)?.gameObject;
            if (go != null && t == typeof(GameObject)) return go;
            if (go != null && (t.IsInterface || typeof(Component).IsAssignableFrom(t)))
                return (object)go.GetComponent(t) ??
                       throw new InvalidDataException("'" + path + "' has no " + t.FullName + " component");
            throw new InvalidDataException("'" + path + "' is not a " + t.FullName);
        }

        private void SetFields(object target, JsonElement fields)
        {
            Type type = target.GetType();
            foreach (var prop in fields.EnumerateObject())
            {
                if (prop.Name == "$type") continue;
                FieldInfo f = Serialization.Field(type, prop.Name) ??
                              throw new InvalidDataException(type.FullName + " has no serialized field '" + prop.Name + "'");
                try { f.SetValue(target, ReadValue(prop.Value, f.FieldType)); }
                catch (Exception e) when (!(e is InvalidDataException))
                {
                    throw new InvalidDataException("field '" + prop.Name + "' of " + type.FullName + ": " + e.Message, e);
                }
            }
        }

        private object ReadValue(JsonElement e, Type t)
        {
            // A JSON null leaves a field typed as a plain class null here, while Unity's
            // serializer fills such fields with a new instance when it loads.
            if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (e.ValueKind == JsonValueKind.String && e.GetString().StartsWith("@", StringComparison.Ordinal) && t != typeof(string))
                return Resolve(e.GetString().Substring(1), t);
            if (t == typeof(object))
            {
                switch (e.ValueKind)
                {
                    case JsonValueKind.Object:
                        object boxed = Cloner.CreateInstance(FindType(Str(e, "$type")));
                        SetFields(boxed, e);
                        return boxed;
                    case JsonValueKind.String: return e.GetString();
                    case JsonValueKind.Number: return e.GetSingle();
                    default: return e.GetBoolean();
                }
            }
            if (t == typeof(string)) return e.GetString();
            if (t == typeof(bool)) return e.GetBoolean();
            if (t.IsEnum)
                return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive) return Convert.ChangeType(e.GetDouble(), t, CultureInfo.InvariantCulture);
            if (t == typeof(AnimationCurve))
            {
                JsonElement keys = e.ValueKind == JsonValueKind.Object ? e.GetProperty("keys") : e;
                var list = new List<Keyframe>();
                foreach (var k in keys.EnumerateArray())
                {
                    var v = (float[])ReadValue(k, typeof(float[]));
                    list.Add(new Keyframe(v[0], v[1], v.Length > 2 ? v[2] : 0f, v.Length > 3 ? v[3] : 0f));
                }
                return new AnimationCurve(list.ToArray());
            }
            if (t.IsArray)
            {
                var items = new List<JsonElement>(e.EnumerateArray());
                var array = Array.CreateInstance(t.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) array.SetValue(ReadValue(items[i], t.GetElementType()), i);
                return array;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in e.EnumerateArray()) list.Add(ReadValue(item, t.GetGenericArguments()[0]));
                return list;
            }
            if (e.ValueKind == JsonValueKind.Array && t.IsValueType) return ReadNumbers(e, t);
            if (e.ValueKind == JsonValueKind.Object && !typeof(Object).IsAssignableFrom(t))
            {
                object instance = Cloner.CreateInstance(t);
                SetFields(instance, e);
                return instance;
            }
            throw new InvalidDataException("cannot read " + e + " as " + t.FullName);
        }

        // Vectors, colours and other number structs from arrays; rotations as Euler angles in degrees.
        private static object ReadNumbers(JsonElement e, Type t)
        {
            var nums = new List<float>();
            foreach (var n in e.EnumerateArray()) nums.Add(n.GetSingle());
            if (nums.Count == 3 && (t == typeof(Quaternion) || t.Name == "quaternion"))
            {
                Quaternion q = Quaternion.Euler(nums[0], nums[1], nums[2]);
                nums = new List<float> { q.x, q.y, q.z, q.w };
            }
            if (nums.Count == 3 && t == typeof(Color)) nums.Add(1f);
            int index = 0;
            return Fill(t, nums, ref index);
        }

        private static object Fill(Type t, List<float> nums, ref int index)
        {
            object instance = Activator.CreateInstance(t);
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (index >= nums.Count) break;
                if (f.FieldType.IsPrimitive) f.SetValue(instance, Convert.ChangeType(nums[index++], f.FieldType, CultureInfo.InvariantCulture));
                else if (f.FieldType.IsValueType && !f.FieldType.IsEnum) f.SetValue(instance, Fill(f.FieldType, nums, ref index));
            }
            return instance;
        }

        // --- Types by full or short name across the loaded assemblies.

        internal static void LoadReferencedAssemblies()
        {
            var seen = new HashSet<string>();
            var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            if (Assembly.GetEntryAssembly() != null) queue.Enqueue(Assembly.GetEntryAssembly());
            while (queue.Count > 0)
            {
                Assembly asm = queue.Dequeue();
                if (!seen.Add(asm.FullName) || IsSystem(asm.GetName().Name)) continue;
                foreach (var reference in asm.GetReferencedAssemblies())
                {
                    if (IsSystem(reference.Name) || seen.Contains(reference.FullName)) continue;
                    try { queue.Enqueue(Assembly.Load(reference)); }
                    catch (IOException) { }
                }
            }
            s_Types = null;
        }

        private static bool IsSystem(string name) =>
            name.StartsWith("System", StringComparison.Ordinal) || name.StartsWith("Microsoft", StringComparison.Ordinal) ||
            name == "mscorlib" || name == "netstandard";

        internal static Type FindType(string name)
        {
            if (s_Types == null)
            {
                s_Types = new Dictionary<string, Type>();
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (IsSystem(asm.GetName().Name)) continue;
                    Type[] types;
                    try { types = asm.GetTypes(); }
                    catch (ReflectionTypeLoadException ex) { types = Array.FindAll(ex.Types, x => x != null); }
                    foreach (var type in types)
                    {
                        if (type.Name.Contains('<')) continue;
                        s_Types.TryAdd(type.FullName.Replace('+', '.'), type);
                        s_Types.TryAdd(type.Name, type);
                    }
                }
            }
            return s_Types.TryGetValue(name.Replace('+', '.'), out var t) ? t : throw new InvalidDataException("unknown type '" + name + "'");
        }
    }
}
