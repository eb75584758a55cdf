/*
 * Shows nPacks pack buttons on a vertical scroll that narrows and shrinks toward the ends.
 * Dragging adds to the offset dy, and releasing lets it coast with decaying speed. Each change
 * re-places every pack and redraws the dotted links created between consecutive packs.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

#pragma warning disable 0168 // variable declared but not used.
#pragma warning disable 0219 // variable assigned but not used.
public class Packs : MonoBehaviour, IDragHandler, IEndDragHandler {
	public int nPacks;
	float dy;
	float lastTime, speed;
	bool rouelibre;
	List<pack> packs;
	float width;

	public pack packPrefab;
	public pointillés pts;

	public void OnDrag(PointerEventData eventData) {
		dy += eventData.delta.y;
		// The speed is in pixels per second since the last drag event, and it feeds the coasting
		// after release.
		speed = eventData.delta.y / (Time.time - lastTime);
		lastTime = Time.time;
		rouelibre = false;
		reposition();
	}

	public void OnEndDrag(PointerEventData eventData) {
		rouelibre = true;
	}

	void Update() {
		if (rouelibre) {
			float time = 1 + Time.time - lastTime;
			// The coasting step falls off with the square of (1 + seconds since the last drag).
			dy += speed * Time.deltaTime / (time * time);
			reposition();
		}
	}
	
	void Start () {
		Data.I.currentDifficulty.onchange += d => Debug.Log("DIFFICULTY " + d);
		packs = new List<pack>();
		pack lastPack = null;
		width = GetComponent<RectTransform>().rect.size.x;
		
		for (int i = 0; i < nPacks; i++) {
			var np = Instantiate<pack>(packPrefab);
			np.transform.SetParent(transform);
			np.transform.localScale = Vector3.one;

			np.indice = i;
			np.LoadData();
			if (lastPack != null) {
				pts.from.Add(lastPack.GetComponent<RectTransform>());
				pts.to.Add(np.GetComponent<RectTransform>());
			}
			lastPack = np;
			packs.Add(np);
		}

		reposition();
	}

	void reposition() {
		// Integer math. Example: 6 packs on a 1000-pixel screen give a limit of -1000, so dy
		// ranges from -1000 to 0.
		int m = (2 - nPacks) * Screen.height / 4;
		if (dy > 0) dy = 0;
		if (dy < m) dy = m;
		for (int i = 0; i < nPacks; i++) {
			float x = (i % 2 - 0.5f) * 0.8f * width;
			// A quarter screen height of drag moves the row by one pack slot. Pack i sits at slot
			// i - 2 when dy is 0.
			float y = i + dy / Screen.height * 4 - 2;

			// At slot 0 the scale is 1.0, and at slot ±2 it is 0.75. The sideways offset also
			// shrinks with distance from slot 0.
			float scale = 0.5f+1/(2+Mathf.Abs(y));
			x /= 1.2f + Mathf.Abs(y);

			// The log and exp cancel, so y becomes 0.7 times the slot, then scaled by a third of
			// the width.
			y = Mathf.Log(Mathf.Exp(y * 0.7f));
			y = y * width / 3;
			var p = packs[i];
			p.transform.localPosition = new Vector2(x, y);
			p.transform.localScale = Vector3.one * scale;
		}
		pts.SetVerticesDirty();
	}
}
