/*
 * Keeps grid cells square, sized to the rect height divided by constraintCount.
 */
using UnityEngine;
using UnityEngine.UI;
[ExecuteInEditMode]
public class gridsize : MonoBehaviour {
	void Update() {
		var grid = GetComponent<GridLayoutGroup>();
		var r = GetComponent<RectTransform>();
		grid.cellSize = Vector2.one * r.rect.height / grid.constraintCount;
	}
}
