/*
 * Turns a component on or off by whether the stored volume is above half, on Awake and after every
 * change.
 */
using UnityEngine;

public class ControlVolumeImage : MonoBehaviour {

    public ScriptFieldPlayerPreferenceFloat volume;

    public MonoBehaviour toEnable;
    public bool valueToEnable;

    public void Awake()
    {
        volume.f.onchange += check;
        check(volume.f.val);
    }
    void check(float f)
    {
        toEnable.enabled = (f > 0.5f) == valueToEnable;
    }
}
