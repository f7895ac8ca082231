// Stand-in for the Unity engine (UnityEngine): what Unity's serializer does to a component's fields:
// fills empty serialized lists, arrays and [Serializable] classes, and deep-copies them for Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serialization
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(All | BindingFlags.DeclaredOnly)) yield return f;
        }

        // the fields that Unity serializes (engine components: all but [NonSerialized] ones)
        internal static IEnumerable<FieldInfo> Serialized(Type t) => Fields(t).Where(f =>
            !f.IsNotSerialized && !f.IsInitOnly && !f.IsLiteral &&
            (f.DeclaringType.Assembly == typeof(Object).Assembly || f.IsPublic || f.IsDefined(typeof(SerializeField))));

        static bool Fillable(Type t) =>
            t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) ||
            (t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !typeof(Delegate).IsAssignableFrom(t));

        static object NewEmpty(Type t)
        {
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            return t.GetConstructor(All, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        internal static void FillEmpty(object o, int depth = 0)
        {
            if (depth > 7) return;
            foreach (var f in Serialized(o.GetType()))
            {
                if (!Fillable(f.FieldType)) continue;
                var v = f.GetValue(o);
                if (v == null) { v = NewEmpty(f.FieldType); f.SetValue(o, v); }
                if (!f.FieldType.IsArray && !(v is IList)) FillEmpty(v, depth + 1);
            }
        }

        // a copy of a serialized value; references to objects inside the copied hierarchy are pointed at their copies
        internal static object Copy(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object u: return map.TryGetValue(u, out var m) ? m : u;
                case string _: return v;
                case Events.UnityEventBase e: return e.CloneFor(map);
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Copy(a.GetValue(i), map), i);
                    return arr;
                case IList list when v.GetType().IsGenericType:
                    var copy = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var item in list) copy.Add(Copy(item, map));
                    return copy;
            }
            var t = v.GetType();
            // A field holding a class that is not [Serializable] comes out null in this stub's
            // copy; Unity does not serialize such a field, so a clone made by Instantiate keeps
            // what the component's constructor gave it.
            if (t.IsValueType || !t.IsSerializable || typeof(Delegate).IsAssignableFrom(t)) return t.IsValueType ? v : null;
            var o = RuntimeHelpers.GetUninitializedObject(t);
            // Private fields of a [Serializable] class are copied here even without
            // [SerializeField]; Unity copies only the public and [SerializeField] ones.
            foreach (var f in Fields(t).Where(f => !f.IsNotSerialized)) f.SetValue(o, Copy(f.GetValue(v), map));
            return o;
        }
    }

    internal static class Cloner
    {
        internal static GameObject Clone(GameObject source, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var copy = Build(source, parent, map);
            copy.name = source.name + "(Clone)";
            Wire(source, map);
            return copy;
        }

        static GameObject Build(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            go.active = source.active;
            map[source] = go;
            if (source.tf is RectTransform) go.tf.MakeRect();
            map[source.tf] = go.tf;
            if (parent != null) go.tf.SetParent(parent, false);
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType());
                Engine.Track(cc, go);
                go.components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in source.tf.children.ToList()) Build(child.go, go.tf, map);
            return go;
        }

        static void Wire(GameObject source, Dictionary<Object, Object> map)
        {
            foreach (var c in source.components)
            {
                if (c.destroyed) continue;
                var cc = map[c];
                foreach (var f in Serialization.Serialized(c.GetType()))
                    f.SetValue(cc, Serialization.Copy(f.GetValue(c), map));
                if (cc is Behaviour b) b.enabled = ((Behaviour)c).enabled;
            }
            foreach (var child in source.tf.children) Wire(child.go, map);
        }
    }
}
