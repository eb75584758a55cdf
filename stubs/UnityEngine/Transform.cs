// Stand-in for the Unity engine: Transform (hierarchy, local and world position, scale, rotation
// about z).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [SerializeField] internal Vector3 m_LocalPosition;
        [SerializeField] internal Vector3 m_LocalScale = Vector3.one;
        [SerializeField] internal Vector3 m_LocalEulerAngles;
        Transform m_Parent;
        List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get => m_Parent;
            set => SetParent(value);
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        /// <summary>With worldPositionStays the world position, scale and rotation are kept (local values
        /// change), as in Unity; without, the local values are kept.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if ((object)parent == m_Parent) return;
            for (Transform t = parent; t != null; t = t.m_Parent)
                if (t == this) { Debug.LogError("SetParent: the new parent is a child of " + name); return; }
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale, euler = WorldEuler;
            Detach();
            AttachTo(parent);
            if (worldPositionStays)
            {
                Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
                Vector3 pe = parent == null ? Vector3.zero : parent.WorldEuler;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
                // Subtracting Euler angles keeps the world rotation only for turns about z; Unity
                // works out the new local rotation with quaternions, so it holds for any axis.
                m_LocalEulerAngles = new Vector3(euler.x - pe.x, euler.y - pe.y, euler.z - pe.z);
                localPosition = parent == null ? pos : parent.InverseTransformPoint(pos);
            }
            if (wasActive != gameObject.activeInHierarchy) EngineHost.ActiveChanged(gameObject, !wasActive);
        }

        internal void Detach()
        {
            m_Parent?.children.Remove(this);
            m_Parent = null;
        }

        internal void DropDestroyedChildren() => children.RemoveAll(c => c.destroyed);

        internal void AttachTo(Transform parent)
        {
            m_Parent = parent;
            parent?.children.Add(this);
        }

        /// <summary>AddComponent&lt;RectTransform&gt; on a plain Transform: the RectTransform takes its place.</summary>
        internal void ChangeToRect()
        {
            var r = new RectTransform();
            r.gameObject = gameObject;
            r.m_LocalScale = m_LocalScale;
            r.m_LocalEulerAngles = m_LocalEulerAngles;
            r.m_Parent = m_Parent;
            if (m_Parent != null) m_Parent.children[m_Parent.children.IndexOf(this)] = r;
            r.children = children;
            foreach (Transform c in children) c.m_Parent = r;
            gameObject.ReplaceTransform(r);
            r.localPosition = m_LocalPosition;
            destroyed = true;
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public int GetSiblingIndex() =>
            m_Parent != null ? m_Parent.children.IndexOf(this) : EngineHost.RootList().IndexOf(gameObject);

        public Vector3 localPosition
        {
            get => GetLocalPosition();
            set => SetLocalPosition(value);
        }

        internal virtual Vector3 GetLocalPosition() => m_LocalPosition;
        internal virtual void SetLocalPosition(Vector3 v) { m_LocalPosition = v; }

        public Vector3 localScale
        {
            get => m_LocalScale;
            set => m_LocalScale = value;
        }

        public Vector3 localEulerAngles
        {
            get => m_LocalEulerAngles;
            set => m_LocalEulerAngles = value;
        }

        // The placement of a root in the world; a root canvas overrides it.
        internal virtual Vector3 RootPosition => localPosition;
        internal virtual Vector3 RootScale => m_LocalScale;
        internal virtual Vector3 RootEuler => m_LocalEulerAngles;

        public Vector3 position => m_Parent == null ? RootPosition : m_Parent.TransformPoint(localPosition);

        internal Vector3 lossyScale
        {
            get
            {
                if (m_Parent == null) return RootScale;
                Vector3 p = m_Parent.lossyScale;
                return new Vector3(p.x * m_LocalScale.x, p.y * m_LocalScale.y, p.z * m_LocalScale.z);
            }
        }

        /// <summary>
        /// World rotation is the sum of the Euler angles up the chain; this matches Unity's
        /// composed rotations when every turn is about z, but not in general.
        /// </summary>
        Vector3 WorldEuler => m_Parent == null ? RootEuler : m_Parent.WorldEuler + m_LocalEulerAngles;

        public Quaternion rotation
        {
            get
            {
                Vector3 e = WorldEuler;
                return new Quaternion(new Vector3(Wrap(e.x), Wrap(e.y), Wrap(e.z)));
            }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            // Only the world z angle rotates the point; unlike Unity, x and y rotations have no
            // effect on the result.
            Vector2 q = Rotate(new Vector2(p.x * s.x, p.y * s.y), WorldEuler.z);
            Vector3 o = position;
            return new Vector3(o.x + q.x, o.y + q.y, o.z + p.z * s.z);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 o = position, s = lossyScale;
            // As in TransformPoint, x and y rotations are ignored here, unlike Unity.
            Vector2 q = Rotate(new Vector2(p.x - o.x, p.y - o.y), -WorldEuler.z);
            return new Vector3(Div(q.x, s.x), Div(q.y, s.y), Div(p.z - o.z, s.z));
        }

        static Vector2 Rotate(Vector2 v, float degrees)
        {
            if (degrees == 0f) return v;
            float r = degrees * Mathf.PI / 180f, c = Mathf.Cos(r), s = Mathf.Sin(r);
            return new Vector2(v.x * c - v.y * s, v.x * s + v.y * c);
        }

        static float Div(float a, float b) => b == 0f ? 0f : a / b;
        static float Wrap(float degrees) => ((degrees % 360f) + 360f) % 360f;
    }
}
