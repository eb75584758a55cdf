using UnityEngine;

/// <summary>
/// This behaviour has no logic yet.
/// </summary>
public class ButtonAnim : MonoBehaviour {

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
