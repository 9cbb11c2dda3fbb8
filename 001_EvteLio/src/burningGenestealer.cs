/*
 * Panel with two buttons: one blends the genestealer into its burning death over 0.4 seconds and
 * shows the flame object, the other blends back to idle and hides the flames; Start and Update do
 * nothing.
 */
using UnityEngine;

public class burningGenestealer : MonoBehaviour
{
	public GameObject GenestealerAnimator;
	public GameObject FlameFX;
	
	private void Start()
	{
		
	}
	
	private void Update()
	{
		
	}
	
	private void OnGUI()
	{
		GUILayout.BeginArea(new Rect(16, 16, 250, 700));
		
		GUILayout.Label("Genestealer Burning Fun-Fun");
		
		if (GUILayout.Button("BURN! HERETIC!!"))
		{
			GenestealerAnimator.animation.CrossFadeQueued("deathByFlames", 0.4f, QueueMode.PlayNow);
			FlameFX.SetActive(true);
		}
		
		if (GUILayout.Button("Reset"))
		{
			GenestealerAnimator.animation.CrossFadeQueued("idleLOS", 0.4f, QueueMode.PlayNow);
			FlameFX.SetActive(false);
		}
		
		GUILayout.EndArea();
	}
}
