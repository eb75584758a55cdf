// Stand-in for the maker's UI helper library (AdvancedButton, UI, Degrade, AdsSprite): a button that plays its
// sound and wakes the UI when clicked, the UI's "animate for a while" state, a gradient graphic, and the ad banner
// (no ad network: the banner object only logs when it shows or hides).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>A Button whose OnClick is its onClick; a click plays clipSound and keeps ui animating for a while.</summary>
public class AdvancedButton : Button {
    public RefAudioClip clipSound;
    public UI ui;
    public float animateSeconds = 0.5f;

    public ButtonClickedEvent OnClick { get { return onClick; } }

    public override void OnPointerClick(PointerEventData eventData) {
        if (IsActive() && IsInteractable()) {
            if (clipSound != null && !string.IsNullOrEmpty(clipSound.name))
                SoundEventManager.I.PlayMulti(clipSound);
            if (ui)
                ui.animateFor(animateSeconds);
        }
        base.OnPointerClick(eventData);
    }
}

/// <summary>The UI root: animateFor keeps it animating (full frame rate on a device) until that time has passed.</summary>
public class UI : MonoBehaviour {
    [NonSerialized] public float animatedUntil;

    public bool animating { get { return Time.time < animatedUntil; } }

    public void animateFor(float seconds) {
        animatedUntil = Mathf.Max(animatedUntil, Time.time + seconds);
    }
}

/// <summary>
/// A left-to-right gradient from color to colorEnd. Each of pointsMiddle is a stop: y = where (0..1 of the width),
/// x = how far from color to colorEnd (0..1) the colour is there.
/// </summary>
public class Degrade : MaskableGraphic {
    public Color colorEnd = new Color(1f, 1f, 1f, 1f);
    public Vector2[] pointsMiddle = { new Vector2(0f, 0.45f), new Vector2(1f, 0.55f) };

    static Color Mix(Color a, Color b, float t) {
        t = Mathf.Clamp01(t);
        return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }

    protected override void OnPopulateMesh(VertexHelper vh) {
        vh.Clear();
        Rect r = GetPixelAdjustedRect();
        var stops = new List<Vector2> { new Vector2(0f, 0f) };
        foreach (Vector2 p in pointsMiddle ?? new Vector2[0])
            stops.Add(new Vector2(p.x, Mathf.Max(stops[stops.Count - 1].y, Mathf.Clamp01(p.y))));
        stops.Add(new Vector2(1f, 1f));
        for (int k = 0; k < stops.Count; k++) {
            float x = r.x + r.width * stops[k].y;
            Color c = Mix(color, colorEnd, stops[k].x);
            vh.AddVert(new Vector3(x, r.y, 0f), c, new Vector2(stops[k].y, 0f));
            vh.AddVert(new Vector3(x, r.y + r.height, 0f), c, new Vector2(stops[k].y, 1f));
            if (k > 0) {
                vh.AddTriangle(2 * k - 2, 2 * k - 1, 2 * k + 1);
                vh.AddTriangle(2 * k + 1, 2 * k, 2 * k - 2);
            }
        }
    }
}

/// <summary>The ad banner: shown while its object is active (AdsControl turns it on and off).</summary>
public class AdsSprite : MonoBehaviour {
    void OnEnable() { Debug.Log("Ads banner shown"); }
    void OnDisable() { Debug.Log("Ads banner hidden"); }
}
