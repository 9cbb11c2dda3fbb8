/*
 * Toggles four horn meshes from a small button panel near the bottom-left of the screen;
 * HornSwitcher counts clicks and cycles through 0, 1 and 2.
 */
using UnityEngine;

public class GenestealerHorns : MonoBehaviour {

	public GameObject HeadHorns;
	public GameObject ShoulderHorns;
	public GameObject FrontArmHorns;
	public GameObject BackArmHorns;
	private int HornSwitcher;
	
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	void OnGUI ()
	{
		GUILayout.BeginArea (new Rect (16, Screen.height-100, 200, 400));
		GUILayout.Label ("Mesh Options");
		if (GUILayout.Button ("Horns On/Off")) 
		{
			HornSwitcher=HornSwitcher+1;
		}
		if (HornSwitcher==0) 
		{
			HeadHorns.SetActive(true);
			ShoulderHorns.SetActive(true);	
			FrontArmHorns.SetActive(true);
			BackArmHorns.SetActive(true);
			
		}
		if (HornSwitcher==1) 
		{
			HeadHorns.SetActive(false);
			ShoulderHorns.SetActive(false);	
			FrontArmHorns.SetActive(false);
			BackArmHorns.SetActive(false);
		}
		// On reaching 2 it wraps to 0 here, after the visibility checks, so the horns reappear on
		// the next OnGUI pass rather than this one.
		if (HornSwitcher==2) 
		{
			HornSwitcher=0;
		}
		
		GUILayout.EndArea ();
	}
}
