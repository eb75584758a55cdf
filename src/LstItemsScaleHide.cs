/*
 * Lays out nbr items at fixed height intervals inside a scrolled container, stacked upward from
 * the bottom when reverse is set and downward from the top otherwise. Subclasses supply
 * currentPercent, which SetScrollPosition turns into the container offset. Each scroll event
 * shifts the background by the change in scroll fraction and flags items outside the
 * TopTitle/BottomTitle band as hidden. Update then shrinks flagged items to zero scale and grows
 * the others back.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
#pragma warning disable 0108
public abstract class LstItemsScaleHide : ControlScroll {
	public int nbr = 100;
	public int height = 150;
	public bool reverse = true;
	const float speed = 4f;
	RectTransform rect_;
	public new RectTransform rect { get { if (!rect_) rect_ = GetComponent<RectTransform>(); return rect_; } }
	public RectTransform container;
	public BGScroll bg;
	public ScrollRect scroll;
	public List<Hidable> lst;
	public float overHeight;
	public void ScrollToBottom() {
		SetScrollPosition(1);
		// Invoking the scroll event by hand refreshes the background and item visibility, since
		// setting the position directly does not fire it.
		scroll.onValueChanged.Invoke(Vector2.zero);
	}
	void UpdateLevelsState() {
		var lstatop = rect.InverseTransformPoint(TopTitle.position).y;
		var lstabottom = rect.InverseTransformPoint(BottomTitle.position).y;
		for (int i = 0; i < nbr; i++) {
			var p = rect.InverseTransformPoint(lst[i].recttr.position).y;
			// Items above the top marker are hidden, and so are items more than 10 units below the
			// bottom marker.
			lst[i].hide = p > lstatop || p < lstabottom - 10;
		}
	}
	protected virtual void Start() {
		float exValue = 0;
		scroll.onValueChanged.AddListener((Vector2 vec) => {
			// Scroll progress is measured as the container's offset over the list's own height.
			// exValue lives in the closure, so only the change since the last event goes to the
			// background.
			var newValue = -container.offsetMin.y / rect.rect.size.y;
			bg.ScrollDY(newValue - exValue);
			exValue = newValue;
			UpdateLevelsState();
		});
	}
	public override void Update() {
		base.Update();
		if (lst == null) return;
		for (int i = 0; i < nbr; i++) {
			// Items whose originalScale is zero are skipped. Others move at 4 scale units per
			// second toward zero or back to their original scale.
			if (lst[i].originalScale != Vector3.zero) lst[i].recttr.localScale = Vector3.MoveTowards(lst[i].recttr.localScale, lst[i].hide ? Vector3.zero : lst[i].originalScale, Time.deltaTime * speed);
		}
	}
	public void Reposition() {
		var sizeDelta = lst[0].recttr.sizeDelta;
		for (int i = 0; i < nbr; i++) {
			var l = lst[i];
			// Example: item 2 with height 150 sits at y = 375 from the bottom anchor when reverse
			// is set, or y = -375 from the top otherwise.
			var pos = new Vector2(0, (i + 0.5f) * height * (reverse ? 1 : -1));
			l.recttr.anchorMax = l.recttr.anchorMin = reverse ? new Vector2(0.5f, 0) : new Vector2(0.5f, 1);
			l.recttr.anchoredPosition = pos;
			l.recttr.sizeDelta = sizeDelta;
		}
		SetScrollPosition();
	}
	public abstract float currentPercent();
	public virtual void OnEnable() {
		SetScrollPosition();
		// Item state is refreshed only once the list is fully built, since enabling can come
		// before a subclass fills lst.
		if (lst != null && lst.Count == nbr) UpdateLevelsState();
	}
	public void SetScrollPosition() {
		SetScrollPosition(currentPercent());
	}
	public void SetScrollPosition(float percent) {
		if (lst == null) return;
		var mn = float.PositiveInfinity;
		var mx = float.NegativeInfinity;
		for (int i = 0; i < nbr; i++) {
			mn = Mathf.Min(mn, lst[i].recttr.offsetMin.y);
			mx = Mathf.Max(mx, lst[i].recttr.offsetMax.y);
		}
		float size = height * nbr;
		if (reverse) {
			container.anchorMin = new Vector2(0, 0);
			container.anchorMax = new Vector2(1, 0);
			container.pivot = new Vector2(0.5f, 0f);
		} else {
			container.anchorMin = new Vector2(0, 1);
			container.anchorMax = new Vector2(1, 1);
			container.pivot = new Vector2(0.5f, 1f);
		}
		// Example: percent 0.25, nbr 100 and height 150 give size 15000, so the container moves to
		// y = -3750.
		container.anchoredPosition = new Vector2(0, -percent * size);
		container.sizeDelta = new Vector2(0, size + height + overHeight);
	}
}
