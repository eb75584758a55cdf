/*
 * Draws a page-curl transition. Camera c is rendered into a screen-sized texture, and that
 * snapshot is drawn on a grid whose points beyond a fold line are mirrored across it, with a
 * shadow quad at the fold. Setting declanche or calling StartAnimate renders the snapshot, resets
 * color, marks the graphic dirty and records animStartTime. t then goes from 0 to 1 at rate speed,
 * and Update marks the vertices dirty every frame so the mesh is rebuilt from the current t.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/PageTransition")]
[RequireComponent(typeof(RectTransform))]
public class PageTransition : MaskableGraphic
{

	public Camera c;
	public bool declanche;
	RenderTexture rt_ = null;

	/// <summary>
	/// Grid subdivisions: the mesh has (Sx+1)*(Sy+1) vertices (54 by default) and 2*Sx*Sy
	/// triangles.
	/// </summary>
	public int Sy = 8;
	public int Sx = 5;
	public float speed;
	/// <summary>
	/// Set far in the past, so t is already clamped to 1 before any animation unless speed is very
	/// small.
	/// </summary>
	float animStartTime = -1000;
	/// <summary>
	/// Angle of the fold line in radians; the default is 135 degrees.
	/// </summary>
	public float angular = Mathf.PI * (3f / 4f);

	public Color color_shadow;

	/// <summary>
	/// Allocated at screen size on first use and never resized; released when the graphic is
	/// destroyed. It returns null in the editor when not playing.
	/// </summary>
	RenderTexture rt {
		get {
			if (!Application.isPlaying) {
				return null;
			}
			if (!rt_) {
				rt_ = new RenderTexture(Screen.width, Screen.height, 0, RenderTextureFormat.DefaultHDR);
			}
			return rt_;
		}
	}

	void Update() {
		SetVerticesDirty();
		if (declanche) {
			declanche = false;
			RenderToTexture();
			color = Color.white;
			SetAllDirty();
			animStartTime = Time.time;
		}
	}

	protected override void OnDestroy() {
		if (rt_) rt_.Release();
		base.OnDestroy();
	}

	public void StartAnimate() {
		RenderToTexture();
		color = Color.white;
		SetAllDirty();
		animStartTime = Time.time;
	}

	public override Texture mainTexture {
		get { 
			return rt_;
		}
	}

	public void RenderToTexture() {
		RenderTexture.active = rt;
		c.targetTexture = rt;
		// The graphic is disabled while c renders, so it is not drawn into its own snapshot.
		enabled = false;
		c.renderingPath = RenderingPath.Forward;
		c.Render();
		c.targetTexture = null;
		RenderTexture.active = null;
		enabled = true;
	}


	/// <summary>
	/// Each grid vertex keeps its grid position p as its UV, so folding moves the texture without
	/// stretching it. The normal is +z for points left in place and -z for mirrored ones.
	/// </summary>
	protected override void OnPopulateMesh(VertexHelper toFill)  {
		toFill.Clear();

		Vector4 uv = GetDrawingDimensions();

		for (int y = 0; y <= Sy; ++y) {
			for (int x = 0; x <= Sx; ++x) {
				Vector2 p = new Vector2(x / (float)Sx, y / (float)Sy);
				Vector3 n = normale(p);
				toFill.AddVert(appuv(uv, position(p)), color, p, Vector2.zero, n, Vector4.zero);
			}
		}

		for (int y = 0; y < Sy; ++y) {
			for (int x = 0; x < Sx; ++x) {
				// With Sx = 5, indice is y*6+x, so cell (0,0) uses triangles 0,1,6 and 1,6,7.
				toFill.AddTriangle(indice(x, y), indice(x + 1, y), indice(x, y + 1));
				toFill.AddTriangle(indice(x + 1, y), indice(x, y + 1), indice(x + 1, y + 1));
			}
		}


		Vector2 size = rectTransform.rect.size;
		Vector2 ptEnBasAGauche = new Vector2(1, 1 - t + Mathf.Tan(angular) * t / size.y * size.x);
		Vector2 plusEnHaut = new Vector2(0, 1 - t - Mathf.Tan(angular) * (1 - t) / size.y * size.x);
		Vector2 plusADroite = new Vector2(1 - t - Mathf.Tan(angular + Mathf.PI / 2) * t * size.y / size.x, 1);
		// Uses whichever fold-edge candidate is nearer the centre as the inner shadow corner;
		// positions are in 0–1 units corrected by the rect's aspect ratio.
		Vector2 coinConcave = (plusEnHaut - Vector2.one / 2) .sqrMagnitude <
			(plusADroite - Vector2.one / 2) .sqrMagnitude ? 
			plusEnHaut: plusADroite;

		// The shadow width grows with t but stops at 0.2.
		float maxR = Mathf.Min(t, 0.2f);
		float angle = angular * 2;
		Vector2 coinConvexe = coinConcave + new Vector2(
				Mathf.Cos(angle) / size.x * size.y, 
				Mathf.Sin(angle)) * maxR;


		float angle2 = angle - Mathf.PI / 2;
		Vector2 coinConvexe2 = ptEnBasAGauche + new Vector2(
				Mathf.Cos(angle2) / size.x * size.y, 
				Mathf.Sin(angle2)) * maxR;

		Color p1 = Utils.alpha(color_shadow, 0f);

		toFill.AddVert(appuv(uv, ptEnBasAGauche),
				color_shadow, Vector2.zero, Vector2.zero, Vector3.one, Vector4.zero);

		toFill.AddVert(appuv(uv, coinConcave),
				color_shadow, Vector2.zero, Vector2.zero, Vector3.one, Vector4.zero);

		toFill.AddVert(appuv(uv, coinConvexe),
				p1, Vector2.zero, Vector2.one, Vector3.zero, Vector4.zero);

		toFill.AddVert(appuv(uv, coinConvexe2),
				p1, Vector2.zero, Vector2.one, Vector3.zero, Vector4.zero);

		// The shadow vertices follow the grid vertices, starting at index (Sx+1)*(Sy+1). The quad
		// is fully color_shadow on the fold edge and has alpha 0 on the outer edge.
		int ff = (Sx + 1) * (Sy + 1);

		toFill.AddTriangle(ff + 0, ff + 1, ff + 2);
		toFill.AddTriangle(ff + 0, ff + 2, ff + 3);
	}

	int indice(int x, int y) {
		return y * (Sx + 1) + x;
	}

	float t {
		get {
			return Mathf.Clamp01((Time.time - animStartTime) * speed);
		}
	}

	/// <summary>
	/// The pivot dec moves from the top-right corner at t=0 to the origin at t=1. A point whose
	/// angle around the pivot lies outside angular to angular+π is reflected to 2*angular minus its
	/// angle, at the same distance; with 135 degrees, angle 0 becomes 270. At t=0 every point lies
	/// in 180–270 degrees and stays put; at t=1 every point lies in 0–90 degrees and is mirrored.
	/// </summary>
	Vector2 position(Vector2 p) {
		//deplace vers la droite
		float traveling = t;
		float decalage = 1 - traveling;
		Vector2 dec = new Vector2(decalage * Screen.width, decalage * Screen.height);
		p = new Vector2(p.x * Screen.width, p.y * Screen.height);
		//le centre du cercle de l'angle est sur le centre de l'image.
		p -= dec;
		float angle = Mathf.Atan2(p.y, p.x);
		if (angle < 0) { 
			angle += Mathf.PI * 2;
		}
		if (angle < angular || angle > angular + Mathf.PI) {
			angle = angular * 2 - angle;
		}
		float magnitude = p.magnitude;
		p = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * magnitude;
		p += dec;
		p = new Vector2(p.x / Screen.width, p.y / Screen.height);
		return p;
	}

	/// <summary>
	/// Uses the same pivot and angle test as position, so the normal's sign matches whether a
	/// vertex was mirrored.
	/// </summary>
	Vector3 normale(Vector2 p) {
		float t = Mathf.Clamp01((Time.time - animStartTime) * speed);

		float decalage = 1 - t;
		Vector2 dec = new Vector2(decalage * Screen.width, decalage * Screen.height);
		p = new Vector2(p.x * Screen.width, p.y * Screen.height);
		p -= dec;
		float angle = Mathf.Atan2(p.y, p.x);
		if (angle < 0) { 
			angle += Mathf.PI * 2;
		}
		if (angle < angular || angle > angular + Mathf.PI) {
			return new Vector3(0, 0, 1);//avant
		} else {
			return new Vector3(0, 0, -1);//arriere
		}
	}

	/// <summary>
	/// Returns the pixel rect as (xMin, yMin, xMax, yMax); appuv interpolates a 0–1 point inside
	/// it.
	/// </summary>
	Vector4 GetDrawingDimensions() {
		Rect r = GetPixelAdjustedRect();
		return new Vector4(
			r.x, 
			r.y, 
			r.x + r.width, 
			r.y + r.height);
	}

	Vector2 appuv(Vector4 spriteUV, Vector2 ptUV) {
		return new Vector2(
			(1 - ptUV.x) * spriteUV.x + ptUV.x * spriteUV.z,
			(1 - ptUV.y) * spriteUV.y + ptUV.y * spriteUV.w);
	}
	public float debug_time;
}
