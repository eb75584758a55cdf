/*
 * Draws a coloured wheel. Each colors[i] gets a slice whose angle is proportional to weights[i],
 * built as fan triangles out to radius partext plus a rim band of quads out to the edge. The rim's
 * inner normals blend from straight back toward outward-tilted by 1-nette, and its outer normals
 * always tilt outward. Sprite s supplies texture and padding; without it the material's texture or
 * white is used.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Sprites;

[AddComponentMenu("UI/Effects/RouletteGFX")]
public class RouletteGFX : MaskableGraphic
{
	public Color[] colors;
	public int[] weights;
	public Sprite s;

	[Range(0, 1)]
	public float nette = 1;
	[Range(0.1f, 0.99f)]
	public float partext = 0.9f;
	/// <summary>
	/// Largest angle step per segment, in radians; a smaller value gives more segments.
	/// </summary>
	[Range(0.015f, 0.99f)]
	public float precision = 0.15f;

	public override Texture mainTexture
	{
		get {
			if (s == null) {
				if (material != null && material.mainTexture != null) {
					return material.mainTexture;
				}
				return s_WhiteTexture;
			}
			return s.texture;
		}
	}

	protected override void OnPopulateMesh(VertexHelper toFill) {
		toFill.Clear();

		Vector4 v = GetDrawingDimensions();

		Vector4 uv = (s != null) ? DataUtility.GetOuterUV(s) : Vector4.zero;
		// toutes les couleurs doivents ont le même poids, ou alors elle en auront pas la même aire

		// somme les poids
		int sum = 0;
		for (int i = 0; i < colors.Length; ++i) {
			sum += weights[i];
		}

		// assigne les couleurs
		int VertCount = 0;
		float precedent = 0;
		Vector2 center = new Vector2(0.5f, 0.5f);
		for (int i = 0; i < colors.Length; ++i) {
			float prochain = precedent + (Mathf.PI * 2) / sum * weights[i];
			// MoveTowards never passes prochain, so the loop ends exactly on it. A π/2 slice at
			// precision 0.15 takes ten full steps and one of about 0.071, for 11 segments.
			while (precedent != prochain) {
				float suivant = MoveTowards(precedent, prochain, precision);

				Vector2 angularPrecedent = ptAngular(precedent, 1f);
				Vector2 angularSuivant = ptAngular(suivant, 1f);

				Vector2 criquePrecedent = ptAngular(precedent, partext);
				Vector2 criqueSuivant = ptAngular(suivant, partext);

				// Each segment adds 7 vertices, 3 for the centre triangle and 4 for the rim quad;
				// VertCount is the base index of the current group.
				toFill.AddVert(appuv(v, center), colors[i], appuv(uv, center), Vector2.zero, Vector3.back, Vector4.zero);
				toFill.AddVert(appuv(v, criquePrecedent), colors[i], appuv(uv, criquePrecedent), Vector2.zero, Vector3.back, Vector4.zero);
				toFill.AddVert(appuv(v, criqueSuivant), colors[i], appuv(uv, criqueSuivant), Vector2.zero, Vector3.back, Vector4.zero);
				toFill.AddTriangle(VertCount, VertCount + 1, VertCount + 2);

				Vector3 normalHaut = normal(precedent);
				Vector3 normalBas = normal(suivant);

				VertCount += 3;
				toFill.AddVert(appuv(v, criquePrecedent), colors[i], appuv(uv, criquePrecedent), Vector2.zero, Vector3.back * nette + normalHaut * (1-nette), Vector4.zero);
				toFill.AddVert(appuv(v, criqueSuivant), colors[i], appuv(uv, criqueSuivant), Vector2.zero, Vector3.back * nette + normalBas * (1 - nette), Vector4.zero);
				toFill.AddVert(appuv(v, angularPrecedent), colors[i], appuv(uv, angularPrecedent), Vector2.zero, normalHaut, Vector4.zero);
				toFill.AddVert(appuv(v, angularSuivant), colors[i], appuv(uv, angularSuivant), Vector2.zero, normalBas, Vector4.zero);
				toFill.AddTriangle(VertCount, VertCount + 1, VertCount + 2);
				toFill.AddTriangle(VertCount + 1, VertCount + 2, VertCount + 3);

				precedent = suivant; // actualise variables
				VertCount += 4;
			}
			precedent = prochain;
		}
	}

	/// <summary>
	/// Moves from toward to by at most r without going past it.
	/// </summary>
	float MoveTowards(float from, float to, float r) {
		return Vector2.MoveTowards(new Vector2(from, 0), new Vector2(to, 0), r).x;
	}

	/// <summary>
	/// Maps a point at radius scale on the unit circle into the 0–1 square centred at (0.5,0.5);
	/// angle 0 at scale 1 gives (1, 0.5).
	/// </summary>
	Vector2 ptAngular(float angular, float scale) {
		return (new Vector2(Mathf.Cos(angular), Mathf.Sin(angular)) * scale + Vector2.one) / 2;
	}

	Vector3 normal(float angular) { // normale sortant
		return new Vector3(Mathf.Cos(angular), Mathf.Sin(angular), -1);
	}

	Vector2 appuv(Vector4 spriteUV, Vector2 ptUV) {

		Vector2 inner;
		inner.x = (1 - ptUV.x) * spriteUV.x + ptUV.x * spriteUV.z;
		inner.y = (1 - ptUV.y) * spriteUV.y + ptUV.y * spriteUV.w;

		return inner;
	}

	/// <summary>
	/// Shrinks the pixel rect by the sprite's padding, taken as fractions of the sprite's size;
	/// with no sprite or a zero size, the full rect is used instead.
	/// </summary>
	Vector4 GetDrawingDimensions() {
		Vector4 padding = (s == null) ? Vector4.zero : DataUtility.GetPadding(s);
		Vector2 size = (s == null) ? Vector2.zero : new Vector2(s.rect.width, s.rect.height);

		Rect r = GetPixelAdjustedRect();

		int spriteW = Mathf.RoundToInt(size.x);
		int spriteH = Mathf.RoundToInt(size.y);

		var v = new Vector4(
			padding.x / spriteW,
			padding.y / spriteH,
			(spriteW - padding.z) / spriteW,
			(spriteH - padding.w) / spriteH);

		if (spriteW == 0 || spriteH == 0) {
			v = new Vector4(0, 0, 1, 1);
		}

		v = new Vector4(
			r.x + r.width * v.x,
			r.y + r.height * v.y,
			r.x + r.width * v.z,
			r.y + r.height * v.w);

		return v;
	}
}
