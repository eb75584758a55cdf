/*
 * Shows a GameObject for three seconds when money changes, restarting the timer if another change
 * arrives during that time.
 */
using UnityEngine;

public class EnableOnMoneyChange : MonoBehaviour {

    bool inAnim;
    public GameObject g;
	void Start () {
        Data.I.Money.onchange += Anim;
	}
    void Anim(int v)
    {
        if (!g.activeSelf || inAnim)
        { 
             g.SetActive(true);
             CancelInvoke();
             Invoke("Hide", 3); 
             inAnim = true;
        }
    }
    void Hide()
    {
        inAnim = false; 
        g.SetActive(false);
    }
}
