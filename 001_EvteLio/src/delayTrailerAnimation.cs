using UnityEngine;

public class delayTrailerAnimation : MonoBehaviour
{
	
	/// <summary>
	/// Delay in whole seconds from the moment Start runs.
	/// </summary>
	public int DelayTime = 1; //How long we should delay the animation from starting in the beginning of the driver
	public string AnimationName = "WalkFinishMovement"; //The name of the animation that should start at end of DelayTime timer
	
	void  Update (){}
		
	void  Start (){	
		StartCoroutine(DelayAnimation());	
	}

		
	protected System.Collections.IEnumerator DelayAnimation()
	{
   		yield return new WaitForSeconds(DelayTime);
		
		// PlayNow cuts in with a 0.4 second crossfade, without waiting for the current clip.
		animation.CrossFadeQueued(AnimationName, 0.4f, QueueMode.PlayNow);
	}
}
