// Stand-in for the Unity engine: RectTransform layout math (anchors, pivot, sizeDelta,
// anchoredPosition, offsets, rect from the parent's rect). A root carrying a CanvasScaler is a
// screen-space canvas: its rect is the screen size divided by the scale factor, its centre sits at
// the middle of the screen in pixels and it is scaled by the factor, so world positions are screen
// pixels. Any other root rect is sized by its sizeDelta alone.
using UnityEngine.UI;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        [SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchoredPosition;
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100, 100);
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 anchoredPosition { get => m_AnchoredPosition; set => m_AnchoredPosition = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }

        public Vector2 sizeDelta
        {
            get => Canvas != null ? Size : m_SizeDelta;
            set => m_SizeDelta = value;
        }

        public Rect rect
        {
            get
            {
                Vector2 s = Size;
                return new Rect(-m_Pivot.x * s.x, -m_Pivot.y * s.y, s.x, s.y);
            }
        }

        /// <summary>The lower left corner relative to the anchors.</summary>
        public Vector2 offsetMin
        {
            get => m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot);
            set
            {
                Vector2 d = value - offsetMin;
                m_SizeDelta -= d;
                m_AnchoredPosition += Vector2.Scale(d, Vector2.one - m_Pivot);
            }
        }

        /// <summary>The upper right corner relative to the anchors.</summary>
        public Vector2 offsetMax
        {
            get => m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
            set
            {
                Vector2 d = value - offsetMax;
                m_SizeDelta += d;
                m_AnchoredPosition += Vector2.Scale(d, m_Pivot);
            }
        }

        CanvasScaler Canvas => parent == null && gameObject != null ? gameObject.GetComponent<CanvasScaler>() : null;

        float CanvasScale(CanvasScaler c)
        {
            float s = c.scaleFactor;
            return s > 0f && !float.IsInfinity(s) ? s : 1f;
        }

        Vector2 Size
        {
            get
            {
                CanvasScaler c = Canvas;
                if (c != null) return new Vector2(Screen.width, Screen.height) / CanvasScale(c);
                return Vector2.Scale(m_AnchorMax - m_AnchorMin, ParentRect.size) + m_SizeDelta;
            }
        }

        Rect ParentRect => parent is RectTransform p ? p.rect : default;

        // Where the anchors put the pivot when anchoredPosition is zero, in the parent's space.
        Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
                float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
                return new Vector2(pr.x + ax * pr.width, pr.y + ay * pr.height);
            }
        }

        internal override Vector3 GetLocalPosition()
        {
            Vector2 p = AnchorReference + m_AnchoredPosition;
            return new Vector3(p.x, p.y, m_LocalPosition.z);
        }

        internal override void SetLocalPosition(Vector3 v)
        {
            m_AnchoredPosition = new Vector2(v.x, v.y) - AnchorReference;
            m_LocalPosition = new Vector3(0, 0, v.z);
        }

        internal override Vector3 RootPosition =>
            Canvas != null ? new Vector3(Screen.width / 2f, Screen.height / 2f, 0) : base.RootPosition;

        internal override Vector3 RootScale
        {
            get
            {
                CanvasScaler c = Canvas;
                if (c == null) return base.RootScale;
                float s = CanvasScale(c);
                return new Vector3(s, s, s);
            }
        }

        internal override Vector3 RootEuler => Canvas != null ? Vector3.zero : base.RootEuler;
    }
}
