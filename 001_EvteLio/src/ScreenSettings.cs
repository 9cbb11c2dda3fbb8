using UnityEngine;


public class ScreenSettings : MonoBehaviour
{
    // Use this for initialization
	void Start ()
    {
	}

    void OnApplicationFocus(bool focus)
    {
        if (focus) {
        }
    }
}
