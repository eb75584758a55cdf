/*
 * Swings the rect to the left of its anchor, between 0 and -amplitude, returning to 0 every
 * pi/speed seconds.
 */
using UnityEngine;

public class animLeftRight : MonoBehaviour
{
    RectTransform transformtr;
    public float amplitude = 80;
    public float speed = 4;
    

    // Update is called once per frame
    void Update()
    {
        if (transformtr == null)
            transformtr = GetComponent<RectTransform>();

        transformtr.anchoredPosition = new Vector2( - Mathf.Abs(Mathf.Sin(Time.time*speed)) * amplitude , 0);

    }
}
