/*
 * A hint button gated by a cooldown counted in hours since the last stored hint. Once the cooldown
 * is over, a click runs OnClick and restarts it. Before that, a click plays a rewarded video if
 * one is ready and runs OnClick only when it finishes, or else shows a no-video panel. LateUpdate
 * redraws the background and bulb fill every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;
using UnityEngine.Advertisements;

public class HintButton : MonoBehaviour {

    public ScriptFieldPlayerPreferenceDateTime lastHint;

    public Sprite base_ok;
    public Sprite base_video;
    public Sprite base_please_wait;

    public Image icn_ampoule_off;
    public Image icn_amoule_on;
    public Image bg;

    public int maxdt;

    public float fillAmountMin;
    public float fillAmountMax;

    public Button.ButtonClickedEvent OnClick = new Button.ButtonClickedEvent();

    public void Clicked() {
        if (timeToWait < 0)
        {
            OnClick.Invoke();
            lastHint.f.val = DateTime.Now;
        }
        else
            if (VideoReward.Instance.IsReady())
            {
                Data.I.FromVideoReward = true;
                VideoReward.Instance.Show((ShowResult r) => {
                    if (r == ShowResult.Finished)
                    {
                        OnClick.Invoke();
                        lastHint.f.val = DateTime.Now;
                    }
               });
            }
            else
            Data.I.Pan_noVideo.SetActive(true);
    }

    /// <summary>
    /// Returns -1 after more than maxdt hours, else the fraction still to wait: maxdt 4 and 1 hour
    /// elapsed give 0.75.
    /// </summary>
    public float timeToWait { get {
            float dt = (float)((DateTime.Now - lastHint.f.val).TotalHours);
            if (dt > maxdt)
                return -1;
            return (maxdt-dt) / maxdt;
    }}

    void LateUpdate()
    {
        float t = timeToWait;
        bg.sprite = t < 0 ? base_ok : (VideoReward.Instance.IsReady()?base_video:base_please_wait);
        icn_ampoule_off.enabled = (t > 0);
        icn_amoule_on.enabled = (t > 0);
        // The bulb fills as the wait shrinks: t 0.75 gives a quarter of the way from fillAmountMin
        // to fillAmountMax.
        icn_amoule_on.fillAmount = fillAmountMin + (1-t) * (fillAmountMax - fillAmountMin);
    }
}
