using UnityEngine;


public class MenuCamera : MonoBehaviour
{

	// Use this for initialization
	void Start ()
    {
	}
}
