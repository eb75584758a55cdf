/*
 * Fills a UI graphic with the shape of a PolygonCollider2D, reading its points as fractions of the
 * sprite's padded drawing rect. Every vertex uses the graphic colour and UV (0,0). The texture
 * falls back from the sprite to the material's main texture, and then to the built-in white
 * texture.
 */
using UnityEngine;
using UnityEngine.Sprites;
using UnityEngine.UI;

/// <summary>
/// Adds vertices for the points of every collider path, taken as 0 to 1 coordinates within the
/// drawing rect, and joins each path into triangles from its first point.
/// </summary>
public class silhouette2D : MaskableGraphic
{
    public PolygonCollider2D col;
    public Sprite s;

    override public Texture mainTexture
    {
        get
        {
            if (s == null)
            {
                if (material != null && material.mainTexture != null)
                {
                    return material.mainTexture;
                }
                return s_WhiteTexture;
            }

            return s.texture;
        }
    }

    protected override void OnPopulateMesh(VertexHelper toFill)
    {
        toFill.Clear();
        Vector4 drawingDimensions = GetDrawingDimensions();
        Vector4 spriteUV = s != null ? DataUtility.GetOuterUV(s) : Vector4.zero;
        int n = 0;

        for (int i = 0; i < col.pathCount; i++)
        {
            Vector2[] pts = col.GetPath(i);

            foreach (Vector2 pt in pts)
                toFill.AddVert(appuv(drawingDimensions, pt), color, Vector2.zero);
            // Fan triangulation: a 5-point path gives triangles (0,1,2), (0,2,3) and (0,3,4),
            // which match the outline when every point is visible from the first, as in convex
            // paths.
            for (int j = 2; j < pts.Length; j++)
                toFill.AddTriangle(n, n + j - 1, n + j);
            // Moves the next path's indices past this path's vertices.
            n += pts.Length;
        }
    }

    /// <summary>
    /// Corner interpolation into a rect given as (xmin, ymin, xmax, ymax); point (0,0) lands at the
    /// min corner and (1,1) at the max corner.
    /// </summary>
    private Vector2 appuv(Vector4 spriteUV, Vector2 ptUV)
    {
        return new Vector2((1 - ptUV.x) * spriteUV.x + ptUV.x * spriteUV.z, (1 - ptUV.y) * spriteUV.y + ptUV.y * spriteUV.w);
    }

    private Vector4 GetDrawingDimensions() //copied from graphic
    {
        Vector4 padding = s == null ? Vector4.zero : DataUtility.GetPadding(s);
        Vector2 size = s == null ? Vector2.one : new Vector2(s.rect.width, s.rect.height);
        Rect r = GetPixelAdjustedRect();
        int spriteW = Mathf.RoundToInt(size.x);
        int spriteH = Mathf.RoundToInt(size.y);
        Vector4 v = new Vector4(padding.x / spriteW, padding.y / spriteH, (spriteW - padding.z) / spriteW, (spriteH - padding.w) / spriteH);
        // With no sprite the fractions are (0,0,1,1), so the whole pixel-adjusted rect is used.
        v = new Vector4(r.x + r.width * v.x, r.y + r.height * v.y, r.x + r.width * v.z, r.y + r.height * v.w);
        return v;
    }
}
