/*
 * Slides r horizontally in proportion to how far the game area has been dragged, for a parallax
 * effect.
 */
using UnityEngine;

public class Paralax : MonoBehaviour {
	public Game g;
	public RectTransform r_parent;
	public RectTransform r, r_orig;
	public float f;
	public bool case_;

	void Update () {
		var psize = r_parent.rect.size;
		var size = r.rect.size;
		var dspace = g.dragSpaceSize;
		var gsize = g.gameScreenSize;
		if (dspace.x <= gsize.x) {
			case_ = true;
			// When the drag space fits within the screen, r is simply centered.
			r.offsetMin = new Vector2(-size.x / 2, r.offsetMin.y);
		} else {
			case_ = false;
			// f is 0 when r_orig's left edge sits at the screen's left edge, and grows as it is
			// dragged left.
			f = (gsize.x / 2 + r_orig.offsetMin.x) / (dspace.x - gsize.x);
			r.offsetMin = new Vector2(f * (size.x - psize.x) - psize.x / 2, r.offsetMin.y);
		}
		r.offsetMax = new Vector2(r.offsetMin.x + size.x, r.offsetMax.y);
	}
}
