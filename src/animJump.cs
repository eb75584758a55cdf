/*
 * Bounces the rect upward: its height is the square root of the positive part of sin(time*speed)
 * times amplitude, and it rests at 0 during negative halves.
 */
using UnityEngine;

public class animJump : MonoBehaviour
{
    RectTransform transformtr;
    public float amplitude = 80;
    public float speed = 4;
	
	// Update is called once per frame
	void Update ()
    {
        if (transformtr == null)
            transformtr = GetComponent<RectTransform>();

        transformtr.anchoredPosition = new Vector2(0, Mathf.Sqrt(Mathf.Max(0, Mathf.Sin(Time.time * speed))) * amplitude);    

    }
}
