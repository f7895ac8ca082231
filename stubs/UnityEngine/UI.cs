// Stand-in for the Unity engine (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems):
// the UI components the scripts use, UnityEvent with persistent (inspector) and runtime calls,
// and pointer events that the host sends to a named object.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        // a call wired in the inspector: target component (or GameObject), method, and its fixed argument if any
        internal class PersistentCall
        {
            public Object target; public MethodInfo method; public Object argument;
        }
        internal List<PersistentCall> persistent = new List<PersistentCall>();

        // "PATH:Component.Method" or "PATH:Component.Method(ARGPATH)", paths from the prefab root
        internal void AddPersistent(string call, Transform root)
        {
            int colon = call.IndexOf(':'), paren = call.IndexOf('(');
            string[] member = call.Substring(colon + 1, (paren < 0 ? call.Length : paren) - colon - 1).Split('.');
            var type = Prefab.FindType(member[0]) ?? throw new Exception("unknown component " + member[0]);
            var target = Prefab.Resolve(call.Substring(0, colon), type, root);
            var method = type.GetMethods().Where(m => m.Name == member[1] && m.GetParameters().Length == (paren < 0 ? 0 : 1)).FirstOrDefault()
                ?? type.GetMethods().First(m => m.Name == member[1] && m.GetParameters().Length == 1);
            var argument = paren < 0 ? null : Prefab.Resolve(call.Substring(paren + 1, call.Length - paren - 2), method.GetParameters()[0].ParameterType, root);
            persistent.Add(new PersistentCall { target = target, method = method, argument = argument });
        }

        // the host's part: a call wired as the inspector wires it
        public void AddPersistentCall(Object target, string method)
        {
            persistent.Add(new PersistentCall { target = target, method = target.GetType().GetMethod(method, Type.EmptyTypes) });
        }

        internal UnityEventBase CloneFor(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.persistent = persistent.Select(p => new PersistentCall
            {
                target = map.TryGetValue(p.target, out var t) ? t : p.target,
                method = p.method,
                argument = p.argument == null ? null : map.TryGetValue(p.argument, out var a) ? a : p.argument,
            }).ToList();
            copy.CopyRuntime();
            return copy;
        }
        protected abstract void CopyRuntime();

        protected void InvokePersistent(object dynamicArgument)
        {
            foreach (var p in persistent.ToList())
            {
                if (p.target == null) continue;
                var args = p.method.GetParameters().Length == 0 ? null : new[] { p.argument != null ? (object)p.argument : dynamicArgument };
                p.method.Invoke(p.target, args);
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        // leaves the persistent calls, as Unity does
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke()
        {
            InvokePersistent(null);
            foreach (var c in calls.ToList()) c();
        }
        protected override void CopyRuntime() => calls = new List<UnityAction>();
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (var c in calls.ToList()) c(arg0);
        }
        protected override void CopyRuntime() => calls = new List<UnityAction<T0>>();
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
        /// <summary>
        /// The eventSystem argument is dropped here, unlike Unity, which keeps it in the event
        /// data.
        /// </summary>
        public PointerEventData(EventSystem eventSystem) { }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    // the host names the object under the pointer; the event goes to the first object up the hierarchy that handles it
    public class EventSystem
    {
        public static GameObject Send<T>(GameObject target, Vector2 position, Action<T, PointerEventData> call) where T : class, IEventSystemHandler
        {
            var data = new PointerEventData(null) { position = position };
            for (var t = target?.transform; t != null; t = t.parent)
            {
                var handlers = t.gameObject.GetComponents(typeof(T)).Where(c => !(c is Behaviour b) || b.isActiveAndEnabled).Cast<T>().ToList();
                if (handlers.Count == 0) continue;
                foreach (var h in handlers) Engine.Run(() => call(h, data));
                return t.gameObject;
            }
            return null;
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
        [NonSerialized] internal float alpha = 1;
        /// <summary>
        /// The alpha is set at once and duration and ignoreTimeScale are ignored; Unity fades the
        /// CanvasRenderer's alpha over the given time.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { this.alpha = alpha; }
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
        public Font font;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        // missing art: a sprite has no size of its own here
        public void SetNativeSize() { }
    }

    /// <summary>
    /// This class handles no pointer event itself, so a click sent through EventSystem.Send does
    /// not reach onClick, unlike Unity's Button, which invokes onClick on a click while it is
    /// interactable.
    /// </summary>
    public class Button : Behaviour
    {
        public bool interactable = true;
        public Button.ButtonClickedEvent onClick = new ButtonClickedEvent();
        public class ButtonClickedEvent : UnityEvent { }
    }

    public class Outline : Behaviour
    {
        public Color effectColor = new Color(0, 0, 0, 0.5f);
    }

    public class Slider : Behaviour
    {
        public float minValue = 0, maxValue = 1;
        [SerializeField] float m_Value;
        /// <summary>
        /// The value is clamped to minValue..maxValue, but no change event exists or is raised
        /// here, unlike Unity's Slider, which invokes onValueChanged when the value changes.
        /// </summary>
        public float value { get => m_Value; set => m_Value = Mathf.Clamp(value, minValue, maxValue); }
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder;
    }

    public class GridLayoutGroup : Behaviour
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
    }

    public class HorizontalLayoutGroup : Behaviour
    {
        public float spacing;
    }

    public class InputField : Behaviour
    {
        public string text = "";
        public SubmitEvent onEndEdit = new SubmitEvent();
        public class SubmitEvent : UnityEvent<string> { }
    }

    public class Dropdown : Behaviour
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }
        public class DropdownEvent : UnityEvent<int> { }

        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        [SerializeField] int m_Value;
        // choosing another option calls onValueChanged, as in Unity
        public int value
        {
            get => m_Value;
            // The new index is stored without clamping to the options list, unlike Unity, which
            // clamps it to the range from 0 to options.Count - 1 before storing it.
            set { if (m_Value == value) return; m_Value = value; onValueChanged.Invoke(value); }
        }
    }
}
