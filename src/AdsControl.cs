/*
 * Shows the ads object while any child of this object is active and hides it when none is. It
 * switches only after ten LateUpdates in the new state.
 */
using UnityEngine;

public class AdsControl : MonoBehaviour {

    public int control;
    public AdsSprite ads;

    public int toShow;
    public int toHide;

    void Start() {
        for(int i = 0; i < gameObject.transform.childCount; i++) {
            var go = gameObject.transform.GetChild(i).gameObject;
            var c = go.AddComponent<AdsControlChild>();
            c.ac = this;
            // For an active child, AddComponent runs OnEnable before ac is set, and the null check
            // skips that call, so such children are counted here instead.
            if(c.gameObject.activeSelf) {
                control++;
            }
        }
    }

    class AdsControlChild : MonoBehaviour {
        public AdsControl ac;
        void OnEnable() {
            if(ac) {
                ac.control++;
            }
        }
        void OnDisable() {
            ac.control--;
        }
    }

    public int index;
    void LateUpdate() {
        if(control == 0) {
            // The counters stop at 100, so each one reaches 10 once per stretch and SetActive is
            // called once.
            if(toHide < 100)
                toHide++;
            toShow = 0;
        } else {
            if(toShow < 100)
                toShow++;
            toHide = 0;
        }
        if(toHide == 10) {
            ads.gameObject.SetActive(false);
        }
        
        if(toShow == 10) {
            ads.gameObject.SetActive(true);
        }
    }
}
