/*
 * Receives UI drop events, but its handler does nothing with them.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Trash : MonoBehaviour, IDropHandler {
	public Game g;

	public void OnDrop(PointerEventData eventData) {
	}
}
