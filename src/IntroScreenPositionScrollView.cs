using UnityEngine;

/// <summary>
/// Start is empty, so this behaviour does nothing at runtime.
/// </summary>
public class IntroScreenPositionScrollView : MonoBehaviour
{
    void Start()
    {
    }
}
