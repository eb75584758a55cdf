/*
 * Every frame, including in edit mode, places this rect at de's right edge (or at zero without de)
 * and sizes it like baseSize.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class agauche : MonoBehaviour
{
    public RectTransform de;
    public RectTransform baseSize;

    void Update()
    {
        RectTransform recttr = GetComponent<RectTransform>();
        recttr.offsetMin = de == null ? Vector2.zero : new Vector2(de.offsetMax.x, 0);
        recttr.offsetMax = recttr.offsetMin + baseSize.rect.size;
    }
}
