// Stand-in for the Unity engine (UnityEngine): the player loop that the host drives frame by frame
// (Start, OnMouse events, Update, coroutines, end-of-frame destroys and scene loads), Time, Application, Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> Roots = new List<GameObject>();
        internal static readonly List<Component> Live = new List<Component>();
        internal static readonly List<Object> ToDestroy = new List<Object>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static bool BuildingTemplate;
        internal static string PendingScene;
        public static string ActiveScene = "";
        public static int ExceptionCount;
        public static int FrameCount;
        // the host's part: builds the named scene's objects
        public static Action<string> SceneBuilder;

        internal static T Track<T>(T c, GameObject go) where T : Component
        {
            c.go = go;
            if (!BuildingTemplate) Live.Add(c);
            return c;
        }

        public static IEnumerable<GameObject> SceneRoots => Roots.Where(g => !g.destroyed).ToList();

        // runs a script's call as Unity does: an exception is logged and ends only that call
        public static void Run(Action call)
        {
            try { call(); }
            catch (Exception e) { LogException(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e); }
        }
        internal static void LogException(Exception e)
        {
            ExceptionCount++;
            Console.Error.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo Message(Type t, string name)
        {
            if (!methods.TryGetValue((t, name), out var m))
            {
                for (var type = t; m == null && type != null && type != typeof(MonoBehaviour); type = type.BaseType)
                    m = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(t, name)] = m;
            }
            return m;
        }
        internal static void Send(MonoBehaviour b, string name)
        {
            var m = Message(b.GetType(), name);
            if (m == null) return;
            Run(() =>
            {
                var r = m.Invoke(b, null);
                if (r is IEnumerator e) b.StartCoroutine(e);
            });
        }

        static GameObject mouseTarget;

        // one frame of the player loop
        public static void Tick()
        {
            FrameCount++;
            Time.time += Time.deltaTime;
            StartDue();
            MouseEvents();
            foreach (var b in Live.OfType<MonoBehaviour>().ToList())
                if (b.started && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy) Send(b, "Update");
            foreach (var c in Coroutines.ToList()) c.Step();
            Coroutines.RemoveAll(c => c.done);
            EndOfFrame();
            Input.EndFrame();
        }

        // Start, once, before the first Update or input, in creation order
        public static void StartDue()
        {
            for (int i = 0; i < Live.Count; i++)
                if (Live[i] is MonoBehaviour b && !b.started && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    Send(b, "Start");
                }
        }

        /// <summary>
        /// Only OnMouseDown, OnMouseDrag and OnMouseUp are sent, and only for button 0. Unity also
        /// sends OnMouseEnter, OnMouseOver, OnMouseExit and OnMouseUpAsButton, which scripts never
        /// receive here.
        /// </summary>
        static void MouseEvents()
        {
            if (Input.GetMouseButtonDown(0))
            {
                mouseTarget = Physics.Raycast(Camera.main?.ScreenPointToRay(Input.mousePosition) ?? default, out RaycastHit hit) ? hit.collider.gameObject : null;
                SendMouse("OnMouseDown");
            }
            else if (Input.GetMouseButton(0)) SendMouse("OnMouseDrag");
            if (Input.GetMouseButtonUp(0)) { SendMouse("OnMouseUp"); mouseTarget = null; }
        }
        static void SendMouse(string message)
        {
            if (mouseTarget == null || !mouseTarget.activeInHierarchy) return;
            foreach (var b in mouseTarget.components.OfType<MonoBehaviour>().ToList())
                if (b.enabled) Send(b, message);
        }

        static void EndOfFrame()
        {
            while (ToDestroy.Count > 0)
            {
                var list = ToDestroy.ToList();
                ToDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            Live.RemoveAll(c => c.destroyed);
            if (PendingScene != null)
            {
                string scene = PendingScene;
                PendingScene = null;
                foreach (var g in SceneRoots) DestroyNow(g);
                Roots.Clear();
                Live.RemoveAll(c => c.destroyed);
                ActiveScene = scene;
                SceneBuilder?.Invoke(scene);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                var t = g.tf;
                if (t.parentTf != null) t.parentTf.children.Remove(t);
                else Roots.Remove(g);
                MarkDestroyed(t);
            }
            else if (o is Component c)
            {
                c.destroyed = true;
                c.go.components.Remove(c);
            }
            else o.destroyed = true;
        }
        static void MarkDestroyed(Transform t)
        {
            t.go.destroyed = true;
            foreach (var c in t.go.components) c.destroyed = true;
            foreach (var child in t.children) MarkDestroyed(child);
        }

        // a new, empty world (tests start each game from here)
        public static void Reset()
        {
            foreach (var g in SceneRoots) DestroyNow(g);
            Roots.Clear(); Live.Clear(); ToDestroy.Clear(); Coroutines.Clear();
            PendingScene = null; ActiveScene = ""; ExceptionCount = 0; FrameCount = 0; Time.time = 0;
            mouseTarget = null;
            Input.Reset();
            Resources.Clear();
        }
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal bool done;
        float resumeAt;
        int resumeFrame;
        Coroutine waitingFor;

        Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine);
            Engine.Coroutines.Add(c);
            c.MoveNext();
            return c;
        }

        internal void Step()
        {
            if (done) return;
            if (owner.destroyed || !owner.gameObject.activeInHierarchy) { done = true; return; }
            if (waitingFor != null && !waitingFor.done) return;
            if (Engine.FrameCount < resumeFrame || Time.time + 1e-4f < resumeAt) return;
            MoveNext();
        }

        void MoveNext()
        {
            waitingFor = null;
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Engine.LogException(e); more = false; }
            if (!more) { done = true; return; }
            resumeFrame = Engine.FrameCount + 1;
            switch (routine.Current)
            {
                case WaitForSeconds w: resumeAt = Time.time + w.seconds; break;
                case Coroutine c: waitingFor = c; break;
                case IEnumerator e: waitingFor = Start(owner, e); break;
            }
        }
    }

    public static class Time
    {
        /// <summary>
        /// Every frame is a fixed 0.02 s. In Unity, deltaTime is the measured length of the last
        /// frame. Here 50 frames always make one second of game time, so "wait 1" runs exactly 50
        /// frames.
        /// </summary>
        public static float deltaTime = 0.02f;
        public static float time;
    }

    /// <summary>
    /// Unity's Application.dataPath is read-only and points at the player's own data folder. Here
    /// it is a plain field that starts as "Assets" until the host assigns it.
    /// </summary>
    public static class Application
    {
        // where the game's Assets folder is: the host sets it
        public static string dataPath = "Assets";
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        // at the end of the frame the scene's roots are destroyed and the host builds the named scene
        public static void LoadScene(string sceneName) { Engine.PendingScene = sceneName; }
        public static Scene GetActiveScene() => new Scene { name = Engine.ActiveScene };
    }
}
