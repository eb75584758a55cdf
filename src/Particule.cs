/*
 * Simulates and draws triangle particles as UI meshes. Each ParticuleData holds three corners in
 * polar form around a moving center, and it is moved, spun and faded each frame. Dead particles
 * are swapped out of a fixed-size array. The owner draws no vertices itself; instead it creates
 * one child ParticuleRenderer per distinct sprite texture. Each renderer emits the triangles whose
 * sprite uses its texture.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Particule : MaskableGraphic {
	public const int SIZE = 2048;
	public ParticuleData[] particules;
	public int count;
	[Serializable]
	public class PT {
		public Vector2 uv;
		public float angular;
		public float rayon;
		/// <summary>
		/// When P is null, the width factor is taken as 1.
		/// </summary>
		Particule P;
		public Color color;

		public PT(Particule P, Vector2 uv, Vector2 pt, Color color) {
			this.P = P;
			this.uv = uv;
			this.pt = pt;
			this.color = color;
		}

		public PT(Particule P, Vector2 uv, Color color, float angular, float rayon) {
			this.P = P;
			this.uv = uv;
			this.color = color;
			this.angular = angular;
			this.rayon = rayon;
		}

		public Vector2 pt {
			get {
				float r = P == null ? 1 : P.rewidth;
				// x is multiplied by rewidth. Because positions are later spread across the rect's
				// width, this keeps rotations round in pixels. Example: a centered 200x100 rect
				// gives rewidth 0.5.
				return rayon * new Vector2(Mathf.Cos(angular) * r, Mathf.Sin(angular));
			} set {
				float r = P == null ? 1 : P.rewidth;
				// The inverse of the getter: x is divided by the width factor before the angle and
				// radius are taken.
				angular = Mathf.Atan2(value.y, value.x / r);
				rayon = new Vector2(value.x / r, value.y).magnitude;
				if (Maths.invalid(pt)) throw new Exception("Particule.invalid("+pt+") (r="+r+")");
			}
		}

		public PT unRewidth() {
			// The point is rebuilt from angle and radius without the width factor and passed back
			// through the setter.
			return new PT(P, uv, rayon*new Vector2(Mathf.Cos(angular), Mathf.Sin(angular)), color);
		}

		public Color ColorRendered(ParticuleData p) {
			// Vertex alpha is multiplied by the alpha curve at the particle's current age.
			return new Color(color.r, color.g, color.b, color.a * p.alpha.Evaluate(p.lifetime));
		}

		public void Update(float deltatime, ParticuleData p) {
			angular += p.dangular * deltatime;
		}

		public PT appUV(Vector4 outer) {
			// Maps the 0..1 uv into the given sprite UV rectangle.
			return new PT(P, Particule.appuv(outer, uv), color, angular, rayon);
		}

		public PT copy() {
			return new PT(P, uv, color, angular, rayon);
		}

		public PT copy(Particule P) {
			// The copy keeps angle and radius unchanged and takes the new owner.
			return new PT(P, uv, color, angular, rayon);
		}

		public PT move(Vector2 t) {
			// Moving goes through Cartesian space and back through the setter.
			return new PT(P, uv, pt + t, color);
		}

		public static PT operator *(PT p, float f) {
			// Both uv and position are scaled, while the color comes from p.
			return new PT(p.P, p.uv * f, p.pt * f, p.color);
		}
		public static PT operator +(PT a, PT b) {
			return new PT(a.P, a.uv + b.uv, a.pt + b.pt, a.color);
		}
	}

	public class ParticuleData {
		public PT pt1, pt2, pt3;
		public Vector2 center;
		public Sprite sprite;
		public Vector2 ptprime;
		public Vector2 ptsecond;
		public Vector2 gravity;

		public float dangular;
		public float d2angular;

		public AnimationCurve alpha, scale;	
		[NonSerialized]
		public float lifetime;

		public float scalef {
			get {
				return scale.Evaluate(lifetime);
			}
		}

		public bool dead {
			get {
				// A particle dies once its age passes the last key of either curve, its scale
				// drops to about zero, or all three corners are fully transparent.
				return alpha[alpha.length - 1].time < lifetime || scale[scale.length - 1].time < lifetime || scalef <= float.Epsilon || (pt1.ColorRendered(this).a <= float.Epsilon && pt2.ColorRendered(this).a <= float.Epsilon && pt3.ColorRendered(this).a <= float.Epsilon);
			}
		}

		public void Config(Vector2 gravity, AnimationCurve alpha, AnimationCurve scale, Sprite s, Vector2 center, PT pt1, PT pt2, PT pt3, Vector2 ptprime, Vector2 ptsecond, float drotate, float d2rotate) {
			this.gravity = gravity;
			this.pt1 = pt1;
			this.pt2 = pt2;
			this.pt3 = pt3;
			this.center = center;
			sprite = s;
			this.ptprime = ptprime;
			this.ptsecond = ptsecond;
			dangular = drotate;
			d2angular = d2rotate;
			this.alpha = alpha;
			this.scale = scale;
			lifetime = 0;
		}

		public static Vector2 randomPtprime(float Rayon, float minAngular = 0, float maxAngular = Mathf.PI * 2) {
			float a = UnityEngine.Random.Range(minAngular, maxAngular);
			float d = UnityEngine.Random.Range(0f, Rayon);
			return d * new Vector2(Mathf.Cos(a), Mathf.Sin(a));
		}
		public void Update(float deltatime) {
			this.lifetime += deltatime;
			pt1.Update(deltatime, this);
			pt2.Update(deltatime, this);
			pt3.Update(deltatime, this);
			center += ptprime * deltatime;
			// The center moves with the current velocity before velocity gains acceleration and
			// gravity. The spin speed grows by d2angular.
			ptprime += (ptsecond + gravity) * deltatime;
			dangular += d2angular * deltatime;
		}
	}

	public static Vector2 appuv(Vector4 spriteUV, Vector2 ptUV) {
		// Linear interpolation within a rectangle stored as (xMin, yMin, xMax, yMax). Example: the
		// rectangle (0,0,200,100) with (0.5,0.25) gives (100,25).
		return new Vector2((1 - ptUV.x) * spriteUV.x + ptUV.x * spriteUV.z, (1 - ptUV.y) * spriteUV.y + ptUV.y * spriteUV.w);
	}

	Vector4 GetDrawingDimensions() {
		var r = GetPixelAdjustedRect();
		return new Vector4(r.x, r.y, r.x + r.width, r.y + r.height);
	}
	float rewidth = 1;
	protected override void OnPopulateMesh(VertexHelper toFill) {
		toFill.Clear();
		var drawingDimensions = GetDrawingDimensions();
		// This is the top edge over the right edge of the pixel rect, which is height over width
		// when the rect is centered on its pivot.
		rewidth = drawingDimensions.w / drawingDimensions.z;
		raycastTarget = false;
	}
	public float deltatime { get { return Time.deltaTime; } }
	public float time { get { return Time.time; } }
	void Update() {
		// Going backward means that the element swapped into slot i by remove was already updated
		// this frame.
		for (int i = count - 1; i >= 0; i--) {
			particules[i].Update(deltatime);
			if (particules[i].dead) remove(i);
		}
		SetAllDirty();
	}
	
	List<ParticuleRenderer> libr = new List<ParticuleRenderer>();
	void AddRenderer(Texture t) {
		GameObject mm = new GameObject("render " + t, typeof(RectTransform));
		mm.transform.SetParent(transform);
		mm.transform.localPosition = Vector3.zero;
		mm.transform.localScale = Vector3.one;
		mm.layer = gameObject.layer;
		RectTransform rmm = mm.GetComponent<RectTransform>();
		rmm.anchorMax = Vector2.one;
		rmm.anchorMin = Vector2.zero;
		rmm.offsetMax = rmm.offsetMin = Vector2.zero;

		ParticuleRenderer r = mm.AddComponent<ParticuleRenderer>();
		r.b = this;
		r.texture = t;
		libr.Add(r);
	}

	public int AddBullet(Vector2 gravity, AnimationCurve alpha, AnimationCurve scale, Sprite s, Vector2 center, PT pt1, PT pt2, PT pt3,Vector2 ptprime, Vector2 ptsecond, float drotate, float d2rotate) {
		// The array is created lazily with SIZE slots, and slot objects are reused across
		// particles.
		if (particules == null) particules = new ParticuleData[SIZE];
		int i = count;
		if (particules[i] == null) particules[i] = new ParticuleData();
		particules[i].Config(gravity, alpha, scale, s, center, pt1, pt2, pt3, ptprime, ptsecond, drotate, d2rotate);
		// The first particle with a new texture creates that texture's renderer.
		if (!libr.Exists(l => l.texture == s.texture)) AddRenderer(s.texture);
		count++;
		return i;
	}
	public void remove(int i) {
		// Removal swaps slot i with the last live slot, so particle order is not kept.
		if (i != count - 1) {
			var f = particules[i];
			particules[i] = particules[count - 1];
			particules[count - 1] = f;
		}
		count--;

	}
	public void removeAll() {
		// Slots past count are kept for reuse rather than cleared.
		count = 0;
	}
	public void Reset() {
		removeAll();
		StopAllCoroutines();
	}
	class ParticuleRenderer : MaskableGraphic {
		public Particule b;
		public Texture texture;
		Vector4 drawingDimensions = new Vector4(0,0,1,1);
		public override Texture mainTexture {
			get {
				return texture;
			}
		}

		Vector4 GetDrawingDimensions() {
			var r = GetPixelAdjustedRect();
			return new Vector4(r.x, r.y, r.x + r.width, r.y + r.height);
		}
		protected override void OnPopulateMesh(VertexHelper toFill) {
			raycastTarget = false;
			if (b.particules == null) b.particules = new ParticuleData[SIZE];
			toFill.Clear();
			drawingDimensions = GetDrawingDimensions();
			// Each renderer writes rewidth back to the owner, so the pt getters match this
			// renderer's rect.
			b.rewidth = drawingDimensions.w / drawingDimensions.z;
			int i = 0;
			
			for (int z = 0; z < b.count; z++) {

				var par = b.particules[z];
				if (par.sprite.texture == texture) {
                    
					var scale = par.scalef;
					// Particles scaled to 0.01 or less add no vertices. i counts only the vertices
					// that were emitted, so the triangle indices stay consecutive.
					if (scale > 0.01f) {
						// Corner positions are fractions of the drawing rect, and appuv maps them
						// to pixels. The uv is passed through unchanged.
						toFill.AddVert(appuv(drawingDimensions, par.pt1.pt * scale + par.center), par.pt1.ColorRendered(par), par.pt1.uv);
						toFill.AddVert(appuv(drawingDimensions, par.pt2.pt * scale + par.center), par.pt2.ColorRendered(par), par.pt2.uv);
						toFill.AddVert(appuv(drawingDimensions, par.pt3.pt * scale + par.center), par.pt3.ColorRendered(par), par.pt3.uv);
						toFill.AddTriangle(i + 0, i + 1, i + 2);
						i += 3;
					}
				}
			}
		}
	}

	public void SetAllDirty() {
		foreach (var r in libr) {
			r.SetAllDirty();
		}
	}
}
