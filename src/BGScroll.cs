/*
 * Pans a RawImage background by shifting its uvRect. It keeps the last x and y so one axis can
 * change alone.
 */
using UnityEngine;
using UnityEngine.UI;

public class BGScroll : MonoBehaviour {

    public RawImage bg;

    float x = 0;
    float y = 0;

    public void ScrollX(float x) {
        float d = (float)bg.texture.width / bg.texture.height;
        float s = (float)Screen.width / Screen.height;
        // When the texture is wider than the screen, x is scaled by s / d.
        if(d > s) {
            x = x * s / d;
        }
        Scroll(x, y);
    }

    public void ScrollY(float y) {
        Scroll(x, y);
    }

    public void ScrollDY(float dy) {
        Scroll(x, y + dy);
    }

    public void Scroll(float x, float y) {
        this.x = x;
        this.y = y;
        bg.uvRect = new Rect(x, y, 1, 1);
        bg.SetAllDirty();
    }
}
