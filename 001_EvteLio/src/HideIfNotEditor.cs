using UnityEngine;

public class HideIfNotEditor : MonoBehaviour 
{
	
	// Use this for initialization
	void Start () 
	{
		// Outside the editor the object is deactivated at start.
		if (!Application.isEditor)
		{
			NGUITools.SetActive(this.gameObject, false);
		}
	}
}
