using System;
using UnityEngine;

public class OffsetAnimation : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		// A random start time desynchronises copies of this idle.
		animation["idle-01"].time = UnityEngine.Random.Range(0f, animation["idle-01"].length);
		animation.Play("idle-01");
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
