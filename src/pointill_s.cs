/*
 * Draws a dotted connector for each pair from[i] and to[i], made of three textured quads with gaps
 * between them. Endpoints come from each rect's offsetMin as fractions of this graphic's size, and
 * every quad corner is mapped into the drawing rect through appuv. OnPopulateMesh passes the
 * running vertex count through fillLine so triangle indices stay valid across lines.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Sprites;
using UnityEngine.UI;

public class pointillés : MaskableGraphic
{
    /// <summary>
    /// Looked up on every access, with no caching.
    /// </summary>
    public RectTransform me { get { return GetComponent<RectTransform>(); } }
    public List<RectTransform> from;
    public List<RectTransform> to;
    public Sprite s;

    override public Texture mainTexture
    {
        get
        {
            return s == null ? base.mainTexture : s.texture;
        }
    }

    /// <summary>
    /// Divides offsetMin by this rect's size; for example, offset (50, 100) in a 200x200 rect gives
    /// (0.25, 0.5).
    /// </summary>
    Vector2 tolocal(Vector2 size, RectTransform r)
    {
        Vector2 a = r.offsetMin;
        return new Vector2(a.x / size.x, a.y / size.y);
    }

    protected int fillLine(Vector2 size, int n, Vector4 v, Vector4 uv, RectTransform from, RectTransform to, VertexHelper toFill)
    {
        return fillLine(size, n, v, uv, tolocal(size, from), tolocal(size, to), toFill);
    }

    protected int fillLine(Vector2 size, int n, Vector4 v, Vector4 uv, Vector2 from, Vector2 to, VertexHelper toFill)
    {
        Vector2 a = (to - from);

        int pts_count = 3;
        int blank_count = pts_count - 1;

        // The direction is scaled to pixel units before the 90-degree turn and scaled back after
        // it, so the offset stays perpendicular on screen even in a non-square rect.
        a = new Vector2(a.x * size.x, a.y * size.y);
        a = new Vector2(-a.y, a.x);
        a = new Vector2(a.x / size.x, a.y / size.y);
        float blank = 0.2f;
        // Each dash is 1/3.4 of the segment, with gaps of 0.2 of a dash: dashes start at 0, 0.353
        // and 0.706 of the way, and the last one ends exactly at to.
        Vector2 sizep = (to - from) / (pts_count + blank * blank_count);
        // The half-thickness is 0.015 in rect fractions on each side of the centre line.
        a = a.normalized * 0.015f;

        for (int i = 0; i < pts_count; i++)
        {

            Vector2 cfrom = from + sizep * i * (1 + blank);
            Vector2 cto = cfrom + sizep;

            // Corners get sprite UVs (0,0), (1,0), (0,1) and (1,1), so u runs across the dash and
            // v runs along it.
            toFill.AddVert(appuv(v, cfrom - a), color, appuv(uv, new Vector2(0, 0)));
            toFill.AddVert(appuv(v, cfrom + a), color, appuv(uv, new Vector2(1, 0)));
            toFill.AddVert(appuv(v, cto - a), color, appuv(uv, new Vector2(0, 1)));
            toFill.AddVert(appuv(v, cto + a), color, appuv(uv, new Vector2(1, 1)));

            // Two triangles over the four vertices just added, which start at index n.
            toFill.AddTriangle(n, n + 1, n + 2);
            toFill.AddTriangle(n + 1, n + 2, n + 3);
            n += 4;



        }


        // Returns the next free vertex index, 12 more than on entry.
        return n;

    }



    /// <summary>
    /// Interpolates ptUV between rect corners given as (xmin, ymin, xmax, ymax); for example, rect
    /// (10,20,110,70) and point (0.5,0.2) give (60,30).
    /// </summary>
    private Vector2 appuv(Vector4 spriteUV, Vector2 ptUV)
    {
        return new Vector2((1 - ptUV.x) * spriteUV.x + ptUV.x * spriteUV.z, (1 - ptUV.y) * spriteUV.y + ptUV.y * spriteUV.w);
    }

    protected override void OnPopulateMesh(VertexHelper toFill)
    {
        toFill.Clear();
        Vector2 size = me.rect.size;

        Vector4 drawingDimensions = GetDrawingDimensions();
        // Without a sprite, every vertex gets UV (0,0).
        Vector4 spriteUV = s != null ? DataUtility.GetOuterUV(s) : Vector4.zero;

        int n = 0;
        // The loop runs over from, so to needs at least as many entries.
        for (int i = 0; i < from.Count; i++)
        {
            n = fillLine(size, n, drawingDimensions, spriteUV, from[i], to[i], toFill);
        }



    }

    private Vector4 GetDrawingDimensions() //copied from graphic
    {
        Vector4 padding = s == null ? Vector4.zero : DataUtility.GetPadding(s);
        Vector2 size = s == null ? Vector2.one : new Vector2(s.rect.width, s.rect.height);
        Rect r = GetPixelAdjustedRect();
        int spriteW = Mathf.RoundToInt(size.x);
        int spriteH = Mathf.RoundToInt(size.y);
        // The sprite padding becomes fractions of the sprite size; with no sprite, the whole rect is
        // used.
        Vector4 v = new Vector4(padding.x / spriteW, padding.y / spriteH, (spriteW - padding.z) / spriteW, (spriteH - padding.w) / spriteH);
        // Maps those fractions into the pixel-adjusted rect; for example, 10 pixels of left
        // padding on a 100-wide sprite put xmin a tenth of the way across.
        v = new Vector4(r.x + r.width * v.x, r.y + r.height * v.y, r.x + r.width * v.z, r.y + r.height * v.w);
        return v;
    }

}
