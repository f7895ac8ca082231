// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform, the object hierarchy
// (parent, sibling order, Find paths, children by index) and positions through the parents.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using N = System.Numerics;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentTf;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        Vector3 localPos;
        Vector3 localEuler;
        Quaternion localRot = Quaternion.identity;
        Vector3 scale = Vector3.one;

        public Transform parent { get => parentTf; set => SetParent(value); }
        public Transform root => parentTf == null ? this : parentTf.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 world = position;
            if (parentTf != null) parentTf.children.Remove(this);
            else Engine.Roots.Remove(go);
            parentTf = p;
            if (p != null) p.children.Add(this);
            else if (!destroyed && !Engine.BuildingTemplate) Engine.Roots.Add(go);
            if (worldPositionStays) position = world;
        }

        List<Transform> Siblings => parentTf != null ? parentTf.children : Engine.Roots.Select(g => g.tf).ToList();
        public int GetSiblingIndex() => Siblings.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            // A root object is left where it is in this stub, so SetAsFirstSibling and
            // SetAsLastSibling do nothing on roots either, unlike Unity, which reorders the scene
            // roots.
            if (parentTf == null) return;
            children_Move(Math.Clamp(index, 0, parentTf.children.Count - 1));
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        void children_Move(int index) { parentTf.children.Remove(this); parentTf.children.Insert(index, this); }

        // "A/B/C" by names, inactive children too; a leading "/" starts at the scene roots
        public Transform Find(string path)
        {
            IEnumerable<Transform> level = children;
            if (path.StartsWith("/")) { level = Engine.SceneRoots.Select(g => g.tf); path = path.Substring(1); }
            Transform found = null;
            foreach (var part in path.Split('/'))
            {
                found = level.FirstOrDefault(t => t.name == part);
                if (found == null) return null;
                level = found.children;
            }
            return found;
        }

        // like Unity's: walks the children by index, so a child moved away meanwhile is stepped over
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++) yield return children[i];
        }

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Vector3 localScale { get => scale; set => scale = value; }
        public Quaternion localRotation { get => localRot; set { localRot = value; localEuler = value.eulerAngles; } }
        public Vector3 localEulerAngles { get => localEuler; set { localEuler = value; localRot = Quaternion.Euler(value); } }

        internal N.Matrix4x4 LocalMatrix =>
            N.Matrix4x4.CreateScale(scale.N) * N.Matrix4x4.CreateFromQuaternion(localRot.q) * N.Matrix4x4.CreateTranslation(localPos.N);
        internal N.Matrix4x4 WorldMatrix => parentTf == null ? LocalMatrix : LocalMatrix * parentTf.WorldMatrix;
        public Matrix4x4 localToWorldMatrix => new Matrix4x4(WorldMatrix);
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 position
        {
            get => Vector3.From(WorldMatrix.Translation);
            set => localPos = parentTf == null ? value : parentTf.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentTf == null ? localRot : parentTf.rotation * localRot;
            set => localRotation = parentTf == null ? value : new Quaternion(N.Quaternion.Concatenate(value.q, N.Quaternion.Inverse(parentTf.rotation.q)));
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint(p);

        // Space.Self: along the object's own axes
        public void Translate(Vector3 v) => localPos += Vector3.From(N.Vector3.Transform(v.N, localRot.q));
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
        public void Rotate(float x, float y, float z) => localRotation = localRot * Quaternion.Euler(x, y, z);

        // an object's Transform turns into a RectTransform when a UI component is added to it
        internal void MakeRect()
        {
            var rect = Engine.Track(new RectTransform(), go);
            rect.parentTf = parentTf; rect.children = children;
            rect.localPos = localPos; rect.localEuler = localEuler; rect.localRot = localRot; rect.scale = scale;
            if (parentTf != null) parentTf.children[parentTf.children.IndexOf(this)] = rect;
            foreach (var c in children) c.parentTf = rect;
            go.components[go.components.IndexOf(this)] = rect;
            go.tf = rect;
            destroyed = true;
        }
    }

    // Screen and UI share one pixel space: a UI object's position is its point on the screen.
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// Here anchoredPosition is just localPosition's x and y, whatever the anchors and the
        /// parent's pivot are; in Unity it is measured from the anchor reference point, and it
        /// equals localPosition only when that point meets the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Rect rect
        {
            get
            {
                var p = parent as RectTransform;
                float w = sizeDelta.x + (p == null ? 0 : (anchorMax.x - anchorMin.x) * p.rect.width);
                float h = sizeDelta.y + (p == null ? 0 : (anchorMax.y - anchorMin.y) * p.rect.height);
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }
        public Vector2 offsetMin
        {
            get => anchoredPosition - new Vector2(sizeDelta.x * pivot.x, sizeDelta.y * pivot.y);
            set
            {
                var d = value - offsetMin;
                sizeDelta -= d;
                anchoredPosition += new Vector2(d.x * (1 - pivot.x), d.y * (1 - pivot.y));
            }
        }
    }
}
