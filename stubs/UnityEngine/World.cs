// Stand-in for the Unity engine (UnityEngine): camera, input, colliders, raycasts, meshes and renderers,
// in a plain top-down model: the main camera looks straight down, world (x, z) maps to screen (x, y).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        /// <summary>
        /// Returns the first live, active camera whatever its tag, unlike Unity, which takes the
        /// first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Engine.Live.OfType<Camera>().FirstOrDefault(c => !c.destroyed && c.isActiveAndEnabled);

        public const float Width = 1920, Height = 1080;
        // pixels per world unit on the ground: the height of the view and the field of view fix it
        float Scale => Height / 2 / (Mathf.Max(transform.position.y, 1) * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2));

        // z: how far below the camera the point is
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(Width / 2 + (p.x - c.x) * Scale, Height / 2 + (p.z - c.z) * Scale, c.y - p.y);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            var c = transform.position;
            return new Vector3(c.x + (s.x - Width / 2) / Scale, c.y - s.z, c.z + (s.y - Height / 2) / Scale);
        }
        // a vertical ray down from the camera's height
        public Ray ScreenPointToRay(Vector3 s)
        {
            var p = ScreenToWorldPoint(new Vector3(s.x, s.y, 0));
            return new Ray(p, new Vector3(0, -1, 0));
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        // the collider whose footprint holds the ray and whose top is highest (below the ray's start)
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = default;
            float best = float.MinValue;
            foreach (var c in Engine.Live.OfType<Collider>())
            {
                if (c.destroyed || !c.isActiveAndEnabled) continue;
                var b = c.bounds;
                if (b.size == Vector3.zero && !(c is BoxCollider)) continue;
                // Only the ray's origin is tested against each collider's box and the direction is
                // ignored, unlike Unity, which casts along the direction against the collider's
                // real shape.
                if (ray.origin.x < b.min.x || ray.origin.x > b.max.x || ray.origin.z < b.min.z || ray.origin.z > b.max.z) continue;
                if (b.max.y > ray.origin.y || b.max.y <= best) continue;
                best = b.max.y;
                hit = new RaycastHit { collider = c, point = new Vector3(ray.origin.x, b.max.y, ray.origin.z) };
            }
            return hit.collider != null;
        }
    }

    public static class Input
    {
        public static Vector3 mousePosition;
        static readonly bool[] held = new bool[3], pressed = new bool[3], released = new bool[3];
        static float scroll;

        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => pressed[button];
        public static bool GetMouseButtonUp(int button) => released[button];
        /// <summary>
        /// Any other axis name gives 0 here, unlike Unity, which throws for an axis that is not set
        /// up.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? scroll : 0;

        // the host's part: what the player does before the next frame
        public static void SetButton(int button, bool down)
        {
            if (down && !held[button]) pressed[button] = true;
            if (!down && held[button]) released[button] = true;
            held[button] = down;
        }
        public static void Scroll(float value) { scroll = value; }
        internal static void EndFrame()
        {
            Array.Clear(pressed); Array.Clear(released); scroll = 0;
        }
        internal static void Reset() { EndFrame(); Array.Clear(held); mousePosition = Vector3.zero; }
    }

    public class Collider : Behaviour
    {
        internal virtual Bounds LocalBounds => default;
        public Bounds bounds => LocalBounds.Transformed(transform.localToWorldMatrix);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Bounds LocalBounds => new Bounds(center, size);
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        internal override Bounds LocalBounds => sharedMesh == null ? default : sharedMesh.bounds;
    }

    public class Mesh : Object
    {
        public Bounds bounds;
        /// <summary>
        /// Only the bounds are merged here, and no vertices or triangles are combined, unlike
        /// Unity, which builds the combined geometry.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine)
        {
            bool first = true;
            foreach (var c in combine)
            {
                if (c.mesh == null) continue;
                var b = c.mesh.bounds.Transformed(c.transform);
                if (first) bounds = b; else bounds.Encapsulate(b);
                first = false;
            }
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        internal readonly HashSet<string> keywords = new HashSet<string>();
        internal readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public void SetFloat(string name, float value) => floats[name] = value;
    }

    public class Renderer : Component
    {
        [NonSerialized] Material own;
        // like Unity's: each renderer gets its own material the first time it is asked for
        public Material material { get => own ??= new Material(); set => own = value; }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
    }
}
