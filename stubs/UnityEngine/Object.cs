// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Behaviour, MonoBehaviour,
// with Unity's fake null after Destroy, Instantiate as a deep copy, and serialized-field filling.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName = "";
        public virtual string name { get => objectName; set => objectName = value; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static Object Instantiate(Object original) => Instantiate(original, null);
        public static Object Instantiate(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            // Only a GameObject or a Component can be copied here; any other Object, such as a
            // ScriptableObject, fails the cast, whereas Unity's Instantiate also clones other
            // kinds of Object.
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            GameObject copy = Cloner.Clone(source, parent);
            if (original is GameObject) return copy;
            return copy.GetComponents(original.GetType())[Array.IndexOf(source.GetComponents(original.GetType()), original)];
        }
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);

        // done at the end of the frame, as in Unity
        public static void Destroy(Object obj)
        {
            if (obj == null) return;
            Engine.ToDestroy.Add(obj);
        }
    }

    public class ScriptableObject : Object { }

    public class GameObject : Object
    {
        [NonSerialized] internal Transform tf;
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool active = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            tf = Engine.Track(new Transform(), this);
            this.components.Add(tf);
            if (!Engine.BuildingTemplate) Engine.Roots.Add(this);
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform => tf;
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (tf.parent == null || tf.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only the flag changes here; Unity also calls OnEnable or OnDisable on the object's
        /// scripts when its active state changes.
        /// </summary>
        public void SetActive(bool value) { active = value; }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(tf is RectTransform)) tf.MakeRect();
                return tf;
            }
            if (typeof(UI.Graphic).IsAssignableFrom(type) && !(tf is RectTransform)) tf.MakeRect();
            var c = (Component)Activator.CreateInstance(type);
            Engine.Track(c, this);
            components.Add(c);
            Serialization.FillEmpty(c);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component[] GetComponents(Type type) => components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();
        public T GetComponentInChildren<T>() => tf.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => tf.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => tf.GetComponentInParent<T>();
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.tf;
        public override string name { get => go.name; set => go.name = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        // active objects only, self first, depth first
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(go.tf, found);
            return found.ToArray();
        }
        static void Collect<T>(Transform t, List<T> found)
        {
            if (!t.gameObject.activeInHierarchy) return;
            found.AddRange(t.gameObject.components.Where(c => !c.destroyed).OfType<T>());
            foreach (var child in t.children.ToArray()) Collect(child, found);
        }
        /// <summary>
        /// Inactive GameObjects up the chain are searched here too, while Unity's
        /// GetComponentInParent skips components on inactive GameObjects unless includeInactive is
        /// passed.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = go.tf; t != null; t = t.parent)
            {
                var c = t.gameObject.components.Where(x => !x.destroyed).OfType<T>().FirstOrDefault();
                if (c != null) return c;
            }
            return default;
        }
    }

    public class Behaviour : Component
    {
        [NonSerialized] bool isEnabled = true;
        /// <summary>
        /// Setting enabled only stores the flag in this stub; Unity also calls OnEnable or
        /// OnDisable on the behaviour.
        /// </summary>
        public bool enabled { get => isEnabled; set => isEnabled = value; }
        public bool isActiveAndEnabled => enabled && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }));
        }
    }
}
