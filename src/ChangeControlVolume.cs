/*
 * Toggles volume: values above 0.5 go to 0, all others to 1.
 */
using UnityEngine;

public class ChangeControlVolume : MonoBehaviour {

    public ScriptFieldPlayerPreferenceFloat volume;

    public void OnClick() {
        volume.f.val = volume.f.val > 0.5f ? 0 : 1;
    }
}
