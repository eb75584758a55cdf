/*
 * Snaps a scrollbar to one of number evenly spaced stops whenever it is not being dragged.
 */
using UnityEngine;
using UnityEngine.UI;

public class PagedScrollBar : MonoBehaviour {
	public int number;
	public Scrollbar s;
	public bool drag;

	public void Update() {
		if (!drag) {
			int n = number - 1;
			int i = Mathf.RoundToInt(s.value * n);
			i = Mathf.Clamp(i, 0, n);
			// Example: number 5 and value 0.3 give target 0.25. It moves at one page per second.
			s.value = moveTowards(s.value, (float)i / n, Time.deltaTime / n);
		}
	}
	float moveTowards(float a, float b, float d) {
		return Vector2.MoveTowards(new Vector2(a, 0), new Vector2(b, 0), d).x;
	}
	public void SetDrag(bool drag) {
		this.drag = drag;
	}
}
