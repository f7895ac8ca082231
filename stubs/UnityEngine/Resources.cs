// Stand-in for the Unity engine (UnityEngine): Resources.Load reads the prefab layout files
// (Application.dataPath + "/Resources/<path>.prefab", JSON) into prefab objects; missing art returns null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Sprite : Object { }
    public class Font : Object { }

    public static class Resources
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static void Clear() => prefabs.Clear();

        public static Object Load(string path) => Load<Object>(path);
        public static T Load<T>(string path) where T : Object
        {
            // Any type that GameObject does not derive from gives null here, even when a matching
            // file exists, unlike Unity, which loads sprites, fonts and other assets from
            // Resources.
            if (!typeof(T).IsAssignableFrom(typeof(GameObject))) return null;
            string file = Application.dataPath + "/Resources/" + path + ".prefab";
            if (!prefabs.TryGetValue(file, out var prefab))
            {
                if (!File.Exists(file)) return null;
                prefab = prefabs[file] = Prefab.Read(file);
            }
            return (T)(Object)prefab;
        }
    }

    internal static class Prefab
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public;

        internal static GameObject Read(string file)
        {
            var json = JsonDocument.Parse(File.ReadAllText(file)).RootElement;
            Engine.BuildingTemplate = true;
            try
            {
                var wiring = new List<Action>();
                var root = Build(json, null, wiring);
                foreach (var w in wiring) w();
                return root;
            }
            finally { Engine.BuildingTemplate = false; }
        }

        static GameObject Build(JsonElement e, Transform parent, List<Action> wiring)
        {
            var go = new GameObject(e.GetProperty("name").GetString());
            if (parent != null) go.tf.SetParent(parent, false);
            if (e.TryGetProperty("active", out var a)) go.active = a.GetBoolean();
            if (e.TryGetProperty("components", out var comps))
                foreach (var c in comps.EnumerateObject())
                {
                    var type = FindType(c.Name) ?? throw new Exception("unknown component " + c.Name + " in prefab " + go.name);
                    var component = go.AddComponent(type);
                    foreach (var m in c.Value.EnumerateObject())
                    {
                        var member = m; var comp = component;
                        wiring.Add(() => Set(comp, member.Name, member.Value, go.tf.root));
                    }
                }
            if (e.TryGetProperty("children", out var children))
                foreach (var child in children.EnumerateArray()) Build(child, go.tf, wiring);
            return go;
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        internal static Type FindType(string name)
        {
            if (!types.TryGetValue(name, out var t))
            {
                t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(x => { try { return x.GetTypes(); } catch { return new Type[0]; } })
                    .FirstOrDefault(x => x.Name == name && (typeof(Component).IsAssignableFrom(x) || x == typeof(GameObject)));
                if (t != null) types[name] = t;
            }
            return t;
        }

        static void Set(object target, string name, JsonElement value, Transform root)
        {
            var t = target.GetType();
            var field = t.GetField(name, Members);
            var prop = field == null ? t.GetProperty(name, Members) : null;
            if (field == null && prop == null) throw new Exception("no member " + name + " on " + t.Name);
            var type = field?.FieldType ?? prop.PropertyType;
            if (typeof(Events.UnityEventBase).IsAssignableFrom(type))
            {
                var ev = (Events.UnityEventBase)(field != null ? field.GetValue(target) : prop.GetValue(target));
                foreach (var call in value.EnumerateArray()) ev.AddPersistent(call.GetString(), root);
                return;
            }
            var v = Convert(value, type, root);
            if (field != null) field.SetValue(target, v); else prop.SetValue(target, v);
        }

        internal static Object Resolve(string path, Type type, Transform root)
        {
            var t = path == "." ? root : root.Find(path) ?? throw new Exception("no object " + path + " in prefab " + root.name);
            if (type == typeof(GameObject) || type == typeof(Object)) return t.gameObject;
            return t.GetComponent(type) ?? throw new Exception("no " + type.Name + " on " + path + " in prefab " + root.name);
        }

        static object Convert(JsonElement v, Type type, Transform root)
        {
            if (type == typeof(string)) return v.GetString();
            if (type == typeof(bool)) return v.GetBoolean();
            if (type.IsEnum) return Enum.ToObject(type, v.GetInt32());
            if (type.IsPrimitive) return System.Convert.ChangeType(v.GetDouble(), type);
            if (v.ValueKind == JsonValueKind.String && typeof(Object).IsAssignableFrom(type)) return Resolve(v.GetString(), type, root);
            if (v.ValueKind == JsonValueKind.String) return Activator.CreateInstance(type, v.GetString());
            if (v.ValueKind == JsonValueKind.Array && (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Color)))
            {
                var n = v.EnumerateArray().Select(x => x.GetSingle()).Concat(new[] { 0f, 0f, 0f, 1f }).ToArray();
                if (type == typeof(Vector2)) return new Vector2(n[0], n[1]);
                if (type == typeof(Vector3)) return new Vector3(n[0], n[1], n[2]);
                return new Color(n[0], n[1], n[2], v.GetArrayLength() > 3 ? n[3] : 1);
            }
            if (v.ValueKind == JsonValueKind.Array)
            {
                var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = v.EnumerateArray().Select(x => Convert(x, element, root)).ToArray();
                if (type.IsArray) { var arr = Array.CreateInstance(element, items.Length); items.CopyTo(arr, 0); return arr; }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var i in items) list.Add(i);
                return list;
            }
            object o = Activator.CreateInstance(type);
            foreach (var m in v.EnumerateObject())
            {
                var f = type.GetField(m.Name, Members);
                var p = f == null ? type.GetProperty(m.Name, Members) : null;
                var mv = Convert(m.Value, f?.FieldType ?? p.PropertyType, root);
                if (f != null) f.SetValue(o, mv); else p.SetValue(o, mv);
            }
            return o;
        }
    }
}
