// Stand-in for the Unity player: starts the game at StartMenu, builds each scene the scripts load,
// ticks frames and turns typed commands into the player's input. Tests drive it the same way.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public class Host
    {
        // frames run after each command (0.2 s of game time)
        public int FramesPerCommand = 10;
        GameObject pressed;

        // dataPath: a folder holding the game's StreamingAssets and Resources (a copy: the save is written there)
        public Host(string dataPath)
        {
            Engine.Reset();
            Application.dataPath = dataPath;
            Engine.SceneBuilder = Scenes.Build;
            SceneManager.LoadScene("StartMenu");
            Frames(1);
        }

        public static string DefaultDataPath => Path.Combine(AppContext.BaseDirectory, "Assets");

        public void Frames(int n)
        {
            for (int i = 0; i < n; i++) Engine.Tick();
        }

        // one typed command; returns what it prints
        public string Run(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return "";
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string output = "";
            // input reaches a scene after its due Starts, as in Unity's frame
            if (w[0] != "seed" && w[0] != "wait" && w[0] != "show") Engine.StartDue();
            switch (w[0])
            {
                case "seed": UnityEngine.Random.InitState(int.Parse(w[1])); return "";
                case "wait": Frames((int)Math.Ceiling(F(w[1]) / Time.deltaTime)); return "";
                case "click":
                    var button = Find(w[1]).GetComponent<Button>();
                    if (button == null || !button.isActiveAndEnabled || !button.interactable) output = "cannot click " + w[1] + "\n";
                    else Engine.Run(button.onClick.Invoke);
                    break;
                case "enter": Point(w[1]); EventSystem.Send<IPointerEnterHandler>(Find(w[1]), Input.mousePosition, (h, d) => h.OnPointerEnter(d)); break;
                case "exit": EventSystem.Send<IPointerExitHandler>(Find(w[1]), Input.mousePosition, (h, d) => h.OnPointerExit(d)); break;
                case "press":
                    pressed = Find(w[1]);
                    Input.mousePosition = new Vector3(F(w[2]), F(w[3]));
                    Input.SetButton(0, true);
                    EventSystem.Send<IPointerDownHandler>(pressed, Input.mousePosition, (h, d) => h.OnPointerDown(d));
                    Frames(1);
                    return "";
                case "drag":
                    Input.mousePosition = new Vector3(F(w[1]), F(w[2]));
                    EventSystem.Send<IDragHandler>(pressed, Input.mousePosition, (h, d) => h.OnDrag(d));
                    Frames(1);
                    return "";
                case "release":
                    Input.mousePosition = new Vector3(F(w[1]), F(w[2]));
                    Input.SetButton(0, false);
                    EventSystem.Send<IPointerUpHandler>(pressed, Input.mousePosition, (h, d) => h.OnPointerUp(d));
                    EventSystem.Send<IEndDragHandler>(pressed, Input.mousePosition, (h, d) => h.OnEndDrag(d));
                    pressed = null;
                    break;
                case "mouse":
                    if (w.Length == 3 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)) Input.mousePosition = new Vector3(x, F(w[2]));
                    else Input.mousePosition = ScreenPoint(Find(w[1])) + (w.Length == 4 ? new Vector3(F(w[2]), F(w[3])) : Vector3.zero);
                    Frames(1);
                    return "";
                case "down": Input.SetButton(int.Parse(w[1]), true); Frames(1); return "";
                case "up": Input.SetButton(int.Parse(w[1]), false); Frames(1); return "";
                case "scroll": Input.Scroll(F(w[1])); Frames(1); return "";
                case "type":
                    var target = Find(w[1]);
                    string text = string.Join(" ", w.Skip(2));
                    var field = target.GetComponentInChildren<InputField>();
                    // In Unity, setting InputField.text from code does not raise onEndEdit. Here
                    // the command sets the text and then invokes onEndEdit itself, as if the user
                    // had typed the text and left the field.
                    if (field != null) { field.text = text; Engine.Run(() => field.onEndEdit.Invoke(text)); }
                    else { var dropdown = target.GetComponent<Dropdown>(); Engine.Run(() => dropdown.value = int.Parse(text)); }
                    break;
                case "show": return Show(w.Length > 1 ? Find(w[1]) : null);
                case "quit": return "";
                default: return "unknown command: " + w[0] + "\n";
            }
            Frames(FramesPerCommand);
            return output;
        }

        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        void Point(string path) => Input.mousePosition = ScreenPoint(Find(path));

        // PATH: names from the scene roots; "Name[n]" is the n-th child of that name
        public static GameObject Find(string path)
        {
            IEnumerable<Transform> level = Engine.SceneRoots.Select(g => g.transform);
            Transform found = null;
            foreach (var part in path.Trim('/').Split('/'))
            {
                string name = part; int index = 0;
                int b = part.LastIndexOf('[');
                if (b > 0 && part.EndsWith("]")) { name = part.Substring(0, b); index = int.Parse(part.Substring(b + 1, part.Length - b - 2)); }
                found = level.Where(t => t.name == name).Skip(index).FirstOrDefault()
                    ?? throw new ArgumentException("no object " + path);
                level = Enumerable.Range(0, found.childCount).Select(found.GetChild);
            }
            return found.gameObject;
        }

        public static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

        // where an object is on the screen: a UI object's position, a world object's point seen by the camera
        public static Vector3 ScreenPoint(GameObject go)
        {
            if (go.transform is RectTransform) return new Vector3(go.transform.position.x, go.transform.position.y);
            var collider = go.GetComponent<Collider>();
            var p = Camera.main.WorldToScreenPoint(collider != null ? collider.bounds.center : go.transform.position);
            return new Vector3(p.x, p.y);
        }

        // the screen as text
        public static string Show(GameObject under = null)
        {
            var s = new StringBuilder("scene " + SceneManager.GetActiveScene().name + "\n");
            var roots = under != null ? new[] { under } : Engine.SceneRoots.ToArray();
            foreach (var root in roots)
                foreach (var c in root.GetComponentsInChildren<Component>())
                {
                    string path = PathOf(c.transform);
                    if (c is Text t && t.enabled && t.text.Length > 0) s.Append("text ").Append(path).Append(": ").Append(t.text.Replace("\n", " / ")).Append('\n');
                    else if (c is Button b) s.Append("button ").Append(path).Append(b.enabled && b.interactable ? "" : " (disabled)").Append('\n');
                    else if (c is Collider col && col.enabled && Camera.main != null)
                    {
                        var p = Camera.main.WorldToScreenPoint(col.bounds.center);
                        s.Append("collider ").Append(path).Append(FormattableString.Invariant($" at {p.x:F0} {p.y:F0}")).Append('\n');
                    }
                }
            return s.ToString();
        }
    }
}
