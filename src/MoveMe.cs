/*
 * Lets the player pan the play area by dragging and zoom it by pinching. Pointer and touch deltas
 * are in screen pixels, so they are divided by the canvas scale factor. Drag moves the rect, while
 * Update changes the game's cell size. fixPos then runs after either one to keep the rect within
 * the game screen.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class MoveMe : MonoBehaviour, IDragHandler {
	public Camera cam;

	public RectTransform r;
	public Game g;
	public CanvasScaler cs;

	public float addon = 0;

	#region singleton
	private static MoveMe I_;
	public static MoveMe I {
		get {
			// The instance is looked up once, on first access, and then cached.
			if (!I_) I_ = FindObjectOfType<MoveMe>();
			return I_;
		}
	}
	#endregion

	public float scale {
		get {
			// A camera rendering to a texture is measured by that texture instead of the screen.
			float width = cam.targetTexture ? cam.targetTexture.width : Screen.width;
			float height = cam.targetTexture ? cam.targetTexture.height : Screen.height;
			float ratioHeight = height / cs.referenceResolution.y;
			// Example: a 1080x1920 reference on a 540x960 screen gives both ratios 0.5, so every
			// mode returns 0.5.
			float ratioWidth = width / cs.referenceResolution.x;
			float result = 0;
			switch (cs.screenMatchMode) {
			case CanvasScaler.ScreenMatchMode.Expand:
				result = Mathf.Min(ratioHeight, ratioWidth);
				break;
			case CanvasScaler.ScreenMatchMode.Shrink:
				result = Mathf.Max(ratioHeight, ratioWidth);
				break;
			case CanvasScaler.ScreenMatchMode.MatchWidthOrHeight:
				result = cs.matchWidthOrHeight * ratioHeight + ratioWidth * (1 - cs.matchWidthOrHeight);
				break;
			}
			return result;
		}
	}
	public void OnDrag(PointerEventData eventData) {
		dec(eventData.delta / scale);
		fixPos();
	}

	void dec(Vector2 d) {
		// Moving both corners by the same amount pans the rect without resizing it.
		r.offsetMin += d;
		r.offsetMax += d;
	}

	void Update() {
		if (Input.touchCount == 2) {
			Touch touchZero = Input.GetTouch(0);
			Touch touchOne = Input.GetTouch(1);

			Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
			Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

			float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
			float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

			// Fingers moving apart make this negative, so the subtraction below enlarges the
			// cells.
			float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

			g.sizeCell -= deltaMagnitudeDiff / scale;
		}
		// addon is a one-shot zoom step set from outside. It is applied once and then cleared.
		g.sizeCell += addon;
		addon = 0;
		fixPos();
	}

	public void position(Vector2 v, Vector2 size) {
		r.offsetMin = v;
		r.offsetMax = v + size;
	}
	
	public void fixPos() {
		Vector2 sup = Vector2.zero;
		// On an axis where the used space is smaller than the screen, the rect is centered by
		// putting its lower edge at minus half the drag space.
		if (g.dragUsedSpaceSize.x < g.gameScreenSize.x) {
			sup = new Vector2(-r.offsetMin.x - g.dragSpaceSize.x / 2, sup.y);
		} else {
			// Otherwise the rect is pushed back so its edges cover the screen. Example: with a
			// screen width of 1000, offsetMin.x of -300 sits inside the left edge at -500, so it
			// is shifted by -200.
			if (r.offsetMin.x > -g.gameScreenSize.x / 2) {
				sup += new Vector2(-g.gameScreenSize.x / 2 - r.offsetMin.x, 0);
			}
			if (r.offsetMax.x < g.gameScreenSize.x / 2) {
				sup += new Vector2(g.gameScreenSize.x / 2 - r.offsetMax.x, 0);
			}
		}
		if (g.dragUsedSpaceSize.y < g.gameScreenSize.y) {
			sup = new Vector2(sup.x, -r.offsetMin.y - g.dragSpaceSize.y / 2);
		} else {
			if (r.offsetMin.y > -g.gameScreenSize.y / 2) {
				sup += new Vector2(0, -g.gameScreenSize.y / 2 - r.offsetMin.y);
			}
			if (r.offsetMax.y < g.gameScreenSize.y / 2) {
				sup += new Vector2(0, g.gameScreenSize.y / 2 - r.offsetMax.y);
			}
		}
		dec(sup);
	}
}
