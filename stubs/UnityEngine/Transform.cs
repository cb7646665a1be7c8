// Stands in for UnityEngine.Transform and RectTransform: the object tree with local and world placement.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentTr;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        [SerializeField] Vector3 m_LocalPosition;
        [SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Vector3 position
        {
            get { return parentTr == null ? m_LocalPosition : parentTr.TransformPoint(m_LocalPosition); }
            set { localPosition = parentTr == null ? value : parentTr.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentTr == null ? m_LocalRotation : parentTr.rotation * m_LocalRotation; }
            set { localRotation = parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale
        {
            get { return parentTr == null ? m_LocalScale : Vector3.Scale(parentTr.lossyScale, m_LocalScale); }
        }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = m_LocalRotation * Vector3.Scale(m_LocalScale, p) + m_LocalPosition;
            return parentTr == null ? v : parentTr.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentTr != null) p = parentTr.InverseTransformPoint(p);
            var v = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
            return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
        }
        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
        public Transform parent { get { return parentTr; } set { SetParent(value, true); } }
        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentTr || p == this) return;
            if (p != null && p.IsChildOf(this)) { Debug.LogError("Cannot make an object a child of its own descendant"); return; }
            Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
            if (parentTr != null) parentTr.children.Remove(this);
            else EngineHost.RemoveRoot(go);
            parentTr = p;
            if (p != null)
            {
                p.children.Add(this);
                if (go.inScene != p.go.inScene) foreach (var t in Subtree()) t.go.inScene = p.go.inScene;
            }
            else if (go.inScene) EngineHost.AddRoot(go);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                var ps = p != null ? p.lossyScale : Vector3.one;
                localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            EngineHost.RefreshTree(go);
        }

        public Transform root
        {
            get
            {
                var t = this;
                while (t.parentTr != null) t = t.parentTr;
                return t;
            }
        }
        public int childCount { get { return children.Count; } }
        /// <summary>Where the placeholder rules apply, a child past the last is made blank, with the ones before it, each named by its index.</summary>
        public Transform GetChild(int index)
        {
            while (index >= children.Count && go.UnderPlaceholder)
            {
                var child = new GameObject(children.Count.ToString(), go.inScene);
                child.placeholder = true;
                child.transform.SetParent(this, false);
            }
            // Outside the placeholder rules, an index past the last child, or a negative one,
            // throws the list's ArgumentOutOfRangeException; Unity throws its own "Transform child
            // out of bounds" exception instead.
            return children[index];
        }
        public int GetChildCount() { return children.Count; }
        public int GetSiblingIndex() { return parentTr != null ? parentTr.children.IndexOf(this) : EngineHost.RootIndex(go); }
        public void SetSiblingIndex(int index)
        {
            if (parentTr == null) { EngineHost.SetRootIndex(go, index); return; }
            var list = parentTr.children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }
        public bool IsChildOf(Transform p)
        {
            for (var t = this; t != null; t = t.parentTr) if (t == p) return true;
            return false;
        }

        /// <summary>Finds a child by name or "a/b" path; where the placeholder rules apply, creates the blank children it asks for.</summary>
        public Transform Find(string n)
        {
            var found = FindPlain(n);
            if (found != null || n == null) return found;
            var t = this;
            bool blank = go.UnderPlaceholder;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                var next = t.FindChildNamed(part);
                // Blank children are made where the placeholder rules apply at the start, or from a placeholder below a plain start on,
                // but for the names of the children that the code adds itself.
                if (next == null && (!blank && !t.go.UnderPlaceholder || Placeholders.missing.Contains(part))) return null;
                if (next == null)
                {
                    var child = new GameObject(part, t.go.inScene);
                    child.placeholder = true;
                    child.transform.SetParent(t, false);
                    next = child.transform;
                }
                t = next;
            }
            return t;
        }
        public Transform FindChild(string n) { return Find(n); }
        internal Transform FindPlain(string n)
        {
            if (n == null) return null;
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                t = part == ".." ? t.parentTr : t.FindChildNamed(part);
                if (t == null) return null;
            }
            return t;
        }
        internal Transform FindChildNamed(string n)
        {
            foreach (var c in children) if (c.go.name == n && !c.destroyed) return c;
            return null;
        }

        /// <summary>This transform and all below it, depth first, as a snapshot.</summary>
        internal List<Transform> Subtree()
        {
            var list = new List<Transform>();
            AddSubtree(list);
            return list;
        }
        void AddSubtree(List<Transform> list)
        {
            list.Add(this);
            foreach (var c in children) c.AddSubtree(list);
        }
        internal IEnumerable<Transform> Ancestors()
        {
            for (var t = this; t != null; t = t.parentTr) yield return t;
        }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }

    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// Reads and writes only the x and y of the local position, so anchors and pivot play no
        /// part; Unity's RectTransform measures anchoredPosition from the anchors with the pivot
        /// taken into account.
        /// </summary>
        public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
    }
}
