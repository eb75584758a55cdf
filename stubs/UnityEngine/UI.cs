// Stand-in for the Unity engine (UnityEngine.UI): graphics (no rendering: the host rebuilds dirty graphics each frame by
// running their OnPopulateMesh into a VertexHelper and keeps the mesh size), Text, Image, RawImage, Button, Scrollbar,
// ScrollRect (a clamped drag, no inertia), CanvasScaler (the canvas scale factor), and layout components that only hold
// their values (GridLayoutGroup, AspectRatioFitter, Outline). Serialized state lives in public or [SerializeField] fields
// so that Instantiate copies it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A mesh under construction: vertices (position, colour, uv) and triangles (3 indices each).</summary>
    public class VertexHelper
    {
        readonly List<Vector3> positions = new List<Vector3>();
        readonly List<Color32> colors = new List<Color32>();
        readonly List<Vector2> uvs = new List<Vector2>();
        readonly List<int> indices = new List<int>();

        public int currentVertCount => positions.Count;
        public int currentIndexCount => indices.Count;

        public void Clear()
        {
            positions.Clear();
            colors.Clear();
            uvs.Clear();
            indices.Clear();
        }

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
        {
            positions.Add(position);
            colors.Add(color);
            uvs.Add(uv0);
        }

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0, Vector2 uv1, Vector3 normal, Vector4 tangent)
            => AddVert(position, color, uv0);

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            indices.Add(idx0);
            indices.Add(idx1);
            indices.Add(idx2);
        }

        /// <summary>The first index that points past the vertices, or -1 (Unity refuses such a mesh).</summary>
        internal int BadIndex() => indices.FirstOrDefault(i => i < 0 || i >= positions.Count, -1);
    }

    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Material m_Material;
        [SerializeField] bool m_RaycastTarget = true;

        /// <summary>Size of the mesh made by the last rebuild (0 before any); for the host's screen printer.</summary>
        [NonSerialized] public int meshVertexCount, meshTriangleCount;
        [NonSerialized] bool dirty = true;
        [NonSerialized] int lastSeenFrame; // rebuild frame in which the graphic was last active and enabled; 0 never
        static int rebuildFrame;
        static Texture2D whiteTexture;

        protected static Texture2D s_WhiteTexture
        {
            get
            {
                if (whiteTexture == null) whiteTexture = new Texture2D(4, 4, TextureFormat.ARGB32, false) { name = "UnityWhite" };
                return whiteTexture;
            }
        }

        public Color color { get => m_Color; set { m_Color = value; SetVerticesDirty(); } }
        public bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public virtual Material material { get => m_Material; set { m_Material = value; SetAllDirty(); } }
        public virtual Texture mainTexture => s_WhiteTexture;
        public RectTransform rectTransform => transform as RectTransform;

        public virtual void SetAllDirty() => dirty = true;
        public virtual void SetVerticesDirty() => dirty = true;

        public Rect GetPixelAdjustedRect()
        {
            RectTransform rt = rectTransform;
            return rt == null ? default(Rect) : rt.rect;
        }

        /// <summary>Unity's default mesh: one quad over the rect in the graphic's colour.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = GetPixelAdjustedRect();
            Color32 c = color;
            vh.Clear();
            vh.AddVert(new Vector3(r.x, r.y, 0), c, new Vector2(0, 0));
            vh.AddVert(new Vector3(r.x, r.y + r.height, 0), c, new Vector2(0, 1));
            vh.AddVert(new Vector3(r.x + r.width, r.y + r.height, 0), c, new Vector2(1, 1));
            vh.AddVert(new Vector3(r.x + r.width, r.y, 0), c, new Vector2(1, 0));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        /// <summary>
        /// Called by the host at the end of each frame: every enabled graphic on an active object that is dirty, or that
        /// has just become visible (as Unity dirties a graphic in OnEnable), gets OnPopulateMesh with a fresh VertexHelper.
        /// </summary>
        internal static void RebuildDirtyGraphics()
        {
            rebuildFrame++;
            foreach (GameObject root in EngineHost.Roots.ToArray()) Rebuild(root);
        }

        static void Rebuild(GameObject go)
        {
            if (go == null || !go.activeSelf) return;
            foreach (Graphic g in go.GetComponents<Graphic>())
                if (g != null && g.enabled) g.Rebuild();
            Transform t = go.transform;
            for (int i = 0; i < t.childCount; i++) Rebuild(t.GetChild(i).gameObject);
        }

        void Rebuild()
        {
            bool wasVisible = lastSeenFrame != 0 && lastSeenFrame == rebuildFrame - 1;
            lastSeenFrame = rebuildFrame;
            if (wasVisible && !dirty) return;
            dirty = false;
            var vh = new VertexHelper();
            try
            {
                OnPopulateMesh(vh);
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString()); // Unity logs the exception and goes on with the other graphics
            }
            int bad = vh.BadIndex();
            if (bad != -1) Debug.LogError("Mesh of " + name + ": triangle index " + bad + " out of " + vh.currentVertCount + " vertices");
            meshVertexCount = vh.currentVertCount;
            meshTriangleCount = vh.currentIndexCount / 3;
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1;

        public Sprite sprite { get => m_Sprite; set { m_Sprite = value; SetAllDirty(); } }
        public float fillAmount { get => m_FillAmount; set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }
        public override Texture mainTexture => m_Sprite != null && m_Sprite.texture != null ? m_Sprite.texture : s_WhiteTexture;
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        [SerializeField] Rect m_UVRect = new Rect(0, 0, 1, 1);

        public Texture texture { get => m_Texture; set { m_Texture = value; SetAllDirty(); } }
        public Rect uvRect { get => m_UVRect; set { m_UVRect = value; SetVerticesDirty(); } }
        public override Texture mainTexture => m_Texture != null ? m_Texture : s_WhiteTexture;
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize = 14;
        [SerializeField] FontStyle m_FontStyle;
        [SerializeField] float m_LineSpacing = 1;
        [SerializeField] HorizontalWrapMode m_HorizontalOverflow;
        [SerializeField] bool m_BestFit;
        [SerializeField] int m_MinSize = 10;
        [SerializeField] int m_MaxSize = 40;

        public string text { get => m_Text; set { m_Text = value ?? ""; SetVerticesDirty(); } }
        public Font font { get => m_Font; set { m_Font = value; SetAllDirty(); } }
        public int fontSize { get => m_FontSize; set { m_FontSize = value; SetVerticesDirty(); } }
        public FontStyle fontStyle { get => m_FontStyle; set { m_FontStyle = value; SetVerticesDirty(); } }
        public float lineSpacing { get => m_LineSpacing; set { m_LineSpacing = value; SetVerticesDirty(); } }
        public HorizontalWrapMode horizontalOverflow { get => m_HorizontalOverflow; set { m_HorizontalOverflow = value; SetVerticesDirty(); } }
        public bool resizeTextForBestFit { get => m_BestFit; set { m_BestFit = value; SetVerticesDirty(); } }
        public int resizeTextMinSize { get => m_MinSize; set { m_MinSize = value; SetVerticesDirty(); } }
        public int resizeTextMaxSize { get => m_MaxSize; set { m_MaxSize = value; SetVerticesDirty(); } }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public virtual bool IsInteractable() => m_Interactable;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick ??= new ButtonClickedEvent(); set => m_OnClick = value; }

        /// <summary>As in Unity: a click on an active, enabled and interactable button invokes onClick.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    /// <summary>A horizontal bar whose handle has no size: a drag sets the value to the pointer's place along the bar.</summary>
    public class Scrollbar : Selectable, IDragHandler
    {
        [SerializeField] float m_Value;

        public float value { get => m_Value; set => m_Value = Mathf.Clamp01(value); }

        public void OnDrag(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            var r = (RectTransform)transform;
            Vector3 p = r.InverseTransformPoint(eventData.position);
            if (r.rect.width > 0) value = (p.x - r.rect.xMin) / r.rect.width;
        }
    }

    /// <summary>
    /// Drag moves content (by the pointer delta over the canvas scale, on the allowed axes, clamped so the content
    /// keeps covering the view when it is larger); onValueChanged fires in LateUpdate whenever the content moved or resized.
    /// </summary>
    public class ScrollRect : UIBehaviour, IDragHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        [NonSerialized] bool seen;
        [NonSerialized] Vector2 prevPosition, prevContentSize, prevViewSize;

        public ScrollRectEvent onValueChanged { get => m_OnValueChanged ??= new ScrollRectEvent(); set => m_OnValueChanged = value; }

        RectTransform View => viewport != null ? viewport : transform as RectTransform;

        /// <summary>0..1 on each axis, 0 with the content's left/bottom edge on the view's (Unity's convention).</summary>
        public Vector2 normalizedPosition
        {
            get
            {
                Bounds(out Rect c, out Rect v);
                return new Vector2(Normalized(c.x, c.width, v.x, v.width), Normalized(c.y, c.height, v.y, v.height));
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (content == null || View == null || !IsActive()) return;
            Bounds(out Rect c, out Rect v);
            Vector2 d = eventData.delta / CanvasScaler.ScaleOf(transform);
            float dx = horizontal && c.width > v.width ? Clamp(d.x, c.x, c.width, v.x, v.width) : 0;
            float dy = vertical && c.height > v.height ? Clamp(d.y, c.y, c.height, v.y, v.height) : 0;
            Vector2 p = content.anchoredPosition;
            content.anchoredPosition = new Vector2(p.x + dx, p.y + dy);
        }

        void LateUpdate()
        {
            if (content == null || View == null) return;
            Vector2 p = content.anchoredPosition, cs = content.rect.size, vs = View.rect.size;
            if (seen && Same(p, prevPosition) && Same(cs, prevContentSize) && Same(vs, prevViewSize)) return;
            seen = true;
            prevPosition = p;
            prevContentSize = cs;
            prevViewSize = vs;
            onValueChanged.Invoke(normalizedPosition);
        }

        // The content's and the view's rects in the view's space.
        void Bounds(out Rect c, out Rect v)
        {
            RectTransform view = View;
            v = view.rect;
            Rect r = content.rect;
            Vector3 s = content.localScale;
            Vector3 pivot = view.InverseTransformPoint(content.position);
            c = new Rect(pivot.x + r.x * s.x, pivot.y + r.y * s.y, r.width * s.x, r.height * s.y);
        }

        // The move d, limited so that [min, min+size] keeps covering [vMin, vMin+vSize].
        static float Clamp(float d, float min, float size, float vMin, float vSize)
        {
            float lowest = vMin + vSize - (min + size), highest = vMin - min;
            return Math.Min(Math.Max(d, Math.Min(lowest, 0)), Math.Max(highest, 0));
        }

        static float Normalized(float min, float size, float vMin, float vSize)
            => size <= vSize ? (vMin > min ? 1 : 0) : (vMin - min) / (size - vSize);

        static bool Same(Vector2 a, Vector2 b) => a.x == b.x && a.y == b.y;
    }

    /// <summary>Holds its values only: the stand-in lays nothing out.</summary>
    public class GridLayoutGroup : UIBehaviour
    {
        [SerializeField] Vector2 m_CellSize = new Vector2(100, 100);
        [SerializeField] Vector2 m_Spacing;
        [SerializeField] int m_ConstraintCount = 2;

        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
        public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }
        public int constraintCount { get => m_ConstraintCount; set => m_ConstraintCount = Math.Max(1, value); }
    }

    /// <summary>Holds its value only: the stand-in lays nothing out.</summary>
    public class AspectRatioFitter : UIBehaviour
    {
        [SerializeField] float m_AspectRatio = 1;

        public float aspectRatio { get => m_AspectRatio; set => m_AspectRatio = value; }
    }

    /// <summary>An outline effect on a graphic; it changes nothing in the stand-in.</summary>
    public class Outline : UIBehaviour { }

    /// <summary>The canvas scaler in Unity's "Scale With Screen Size" mode.</summary>
    public class CanvasScaler : UIBehaviour
    {
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }

        [SerializeField] Vector2 m_ReferenceResolution = new Vector2(800, 600);
        [SerializeField] ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        [SerializeField] float m_MatchWidthOrHeight;

        public Vector2 referenceResolution { get => m_ReferenceResolution; set => m_ReferenceResolution = value; }
        public ScreenMatchMode screenMatchMode { get => m_ScreenMatchMode; set => m_ScreenMatchMode = value; }
        public float matchWidthOrHeight { get => m_MatchWidthOrHeight; set => m_MatchWidthOrHeight = value; }

        /// <summary>
        /// Canvas units to screen pixels, from Screen.width/height (what Unity puts on Canvas.scaleFactor): the root
        /// canvas rect is the screen size divided by it.
        /// </summary>
        public float scaleFactor
        {
            get
            {
                float w = Screen.width / m_ReferenceResolution.x, h = Screen.height / m_ReferenceResolution.y;
                switch (m_ScreenMatchMode)
                {
                    case ScreenMatchMode.Expand: return Math.Min(w, h);
                    case ScreenMatchMode.Shrink: return Math.Max(w, h);
                    default:
                        float m = m_MatchWidthOrHeight;
                        return MathF.Pow(2, MathF.Log2(w) * (1 - m) + MathF.Log2(h) * m);
                }
            }
        }

        /// <summary>The scale factor of the canvas holding t: its top-most enabled CanvasScaler, else 1.</summary>
        public static float ScaleOf(Transform t)
        {
            float scale = 1;
            for (; t != null; t = t.parent)
            {
                CanvasScaler s = t.GetComponent<CanvasScaler>();
                if (s != null && s.enabled) scale = s.scaleFactor;
            }
            return scale;
        }
    }
}
