/*
 * Animates small wave strips over a UI graphic. Each Vague is a row of vertical segments, with
 * bottom and top points interleaved, in 0-to-1 rect coordinates. FixedUpdate drifts every segment
 * right at its own varying speed, wraps strips that leave the right edge and marks the mesh dirty.
 * OnPopulateMesh then draws one textured quad between each pair of neighbouring segments.
 * initializeme builds the strips lazily from whichever of the two methods runs first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Sprites;

public class vaguelette : MaskableGraphic
{
    public Sprite s;
    /// <summary>
    /// Number of strips that initializeme creates.
    /// </summary>
    public int n;

    // x , y , n pts
    public List<Vague> vagues;

    /// <summary>
    /// Builds n segments spaced w apart, starting at (x, y): even slots are bottoms at y, and odd
    /// slots are tops at y + h.
    /// </summary>
    public class Vague
    {
        public Vector2[] pts;
        public Vague(float x, float y, int n)
        {

            pts = new Vector2[n * 2];
            for (int i = 0; i < n; i++)
            {
                pts[i * 2] = new Vector2(x + w * i, y);
                pts[i * 2 + 1] = new Vector2(x + w * i, y + h);
            }
        }

    }

    /// <summary>
    /// Segment spacing and height, as fractions of the drawing rect.
    /// </summary>
    const float w = 0.025f;
    const float h = 0.015f;


    bool initialized;
    Vector4 uv;
    void initializeme()
    {

        // The first call always builds, since initialized starts false; later calls rebuild only
        // if vagues has been set to null.
        if (initialized && this.vagues != null)
            return;

        initialized = true;
        this.vagues = new List<Vague>();

        for (int i = 0; i < n; i++)
        {
            // Strips start evenly across the width (i/n) at a random height, with 3 or 4 segments,
            // since the int upper bound is exclusive.
            vagues.Add(new Vague(((float)i) / n, Random.Range(0f, 1f), Random.Range(3,5)));
        }
    }

    void FixedUpdate()
    {
        initializeme();
        foreach (Vague v in vagues)
        {
            for (int i = 0; i < v.pts.Length; i += 2)
            {
                // The cosine term lies in 0..1 and is phased by point index, so segments move at
                // different speeds and the strip stretches; the top speed is 0.04 of the width per
                // second.
                Vector2 dec = new Vector2((Mathf.Cos(Time.time * 10 + i * 100) + 1) / 2, 0) * Time.fixedDeltaTime * 0.04f;
                v.pts[i] += dec;
                v.pts[i + 1] += dec;
            }
            // Once the first segment passes 1, every point shifts left by the last segment's x,
            // which puts the last segment at 0 so the strip re-enters from the left.
            if (v.pts[0].x > 1)
            {
                Vector2 firstpt = new Vector2(v.pts[v.pts.Length - 1].x, 0);
                for (int i = 0; i < v.pts.Length; i += 2)
                {
                    v.pts[i] -= firstpt;
                    v.pts[i + 1] -= firstpt;
                }
            }
        }
        // Makes OnPopulateMesh rebuild the mesh from the moved points.
        this.SetVerticesDirty();
    }

    protected override void OnPopulateMesh(VertexHelper toFill)
    {
        initializeme();
        toFill.Clear();
        Vector4 drawingDimensions = GetDrawingDimensions();
        Vector4 spriteUV = s != null ? DataUtility.GetOuterUV(s) : Vector4.zero;
        // This local counts vertices and hides the field n.
        int n = 0;

        foreach (Vague v in vagues)
        {
            // A strip of k segments (2k points) gives k - 1 quads; with 3 segments, i takes the
            // values 0 and 2.
            for (int i = 0; i < v.pts.Length - 2; i += 2)
            {
                // Each quad has its own four vertices, none shared with the next quad.
                toFill.AddVert(appuv(drawingDimensions, v.pts[i]), color, appuv(spriteUV, new Vector2(0, 0)));
                toFill.AddVert(appuv(drawingDimensions, v.pts[i + 1]), color, appuv(spriteUV, new Vector2(0, 1)));
                toFill.AddVert(appuv(drawingDimensions, v.pts[i + 2]), color, appuv(spriteUV, new Vector2(1, 0)));
                toFill.AddVert(appuv(drawingDimensions, v.pts[i + 3]), color, appuv(spriteUV, new Vector2(1, 1)));
                // n and n+1 are the left bottom and top, and n+2 and n+3 are the right bottom and
                // top.
                toFill.AddTriangle(n, n + 2, n + 1);
                toFill.AddTriangle(n + 2, n + 3, n + 1);
                n += 4;
            }
        }
    }

    private Vector2 appuv(Vector4 spriteUV, Vector2 ptUV)
    {
        return new Vector2((1 - ptUV.x) * spriteUV.x + ptUV.x * spriteUV.z, (1 - ptUV.y) * spriteUV.y + ptUV.y * spriteUV.w);
    }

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

    private Vector4 GetDrawingDimensions() //copied from graphic
    {
        Vector4 padding = s == null ? Vector4.zero : DataUtility.GetPadding(s);
        Vector2 size = s == null ? Vector2.one : new Vector2(s.rect.width, s.rect.height);
        Rect r = GetPixelAdjustedRect();
        int spriteW = Mathf.RoundToInt(size.x);
        int spriteH = Mathf.RoundToInt(size.y);
        // Padding becomes fractions of the sprite size, or (0,0,1,1) without a sprite, which are
        // then placed in the pixel-adjusted rect.
        Vector4 v = new Vector4(padding.x / spriteW, padding.y / spriteH, (spriteW - padding.z) / spriteW, (spriteH - padding.w) / spriteH);
        v = new Vector4(r.x + r.width * v.x, r.y + r.height * v.y, r.x + r.width * v.z, r.y + r.height * v.w);
        return v;
    }
}
