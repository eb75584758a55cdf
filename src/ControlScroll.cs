/*
 * Each frame, sends the viewport heights of the bottom and top title rects to every listed
 * material as four shader bounds, with inner bounds 0.05 inside each title.
 */
using UnityEngine;

public class ControlScroll : MonoBehaviour {
 
    public Material[] materiaux;
     
    public RectTransform TopTitle;
    public RectTransform BottomTitle;

    public Camera cam;

    public virtual void Update () {
         
        float y1 = cam.WorldToViewportPoint (BottomTitle.position).y;
        float y2 = cam.WorldToViewportPoint (  TopTitle.position).y;

        foreach (Material m in materiaux) {
            m.SetFloat ("_y0",y1);
            m.SetFloat ("_y1",y1+0.05f);
            m.SetFloat ("_y2",y2-0.05f);
            m.SetFloat ("_y3",y2); 
        } 
    }
}
