/*
 * Deploy shows the particle object at once and the marine 0.35 seconds later through a coroutine;
 * Reset stops pending coroutines and hides the marine but leaves the particle object active.
 */
using System.Collections;
using UnityEngine;

public class TestDeploy : MonoBehaviour
{
	public GameObject deployMarine;
	public GameObject particleEffect;
	
	private void Start()
	{
		deployMarine.SetActive(false);
	}
	
	private void OnGUI()
	{
		if (GUILayout.Button("Deploy"))
		{
			StartCoroutine(Deploy());
			particleEffect.SetActive(true);
		}
		
		if (GUILayout.Button("Reset"))
		{
			StopAllCoroutines();
			deployMarine.SetActive(false);
		}
	}
	
	private IEnumerator Deploy()
	{
		yield return new WaitForSeconds(0.35f);
		deployMarine.SetActive(true);
	}
}
