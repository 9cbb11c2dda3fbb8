using System;
using UnityEngine;

public class OffsetSelectedAnimation : MonoBehaviour
{

    public string OffsetAnimation;

	// Use this for initialization
	void Start ()
	{
        // The clip name must exist on the Animation, or the state lookup is null.
        animation[this.OffsetAnimation].time = UnityEngine.Random.Range(0f, animation[this.OffsetAnimation].length);
        animation.Play(this.OffsetAnimation);
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
