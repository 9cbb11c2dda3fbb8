/*
 * Plays a scripted scene. Start hides the second shot's lights and starts a coroutine. It waits
 * Action01FlamerFire seconds and plays the flamer clip, shows the lights and flame one second
 * later, and hides the flame three seconds after that. It then waits Action02GenestealerAttacks
 * seconds and starts the paired attack on both actors; with the defaults the attack begins 14
 * seconds in.
 */
using System;
using UnityEngine;

public class MovieDirector : MonoBehaviour
{
	
	public GameObject ZaelActor;
	public GameObject GenestealerActor;
	public GameObject Shot02Lights;
	public GameObject FlameEffect;
	
	public float timer = 10f;
	
	public float Action01FlamerFire  = 4f;
	public float Action02GenestealerAttacks  = 6f;
	// Use this for initialization
	void Start ()
	{
		Shot02Lights.SetActive(false);
		StartCoroutine(MovieEvents(4f));
		
		print("Action!");
	}
	
	System.Collections.IEnumerator MovieEvents(float waitTime)
	{
		
		//Action01FlamerFire
		yield return new WaitForSeconds(Action01FlamerFire);
		ZaelActor.animation.CrossFadeQueued("HeavyFlamerShoot",      0.2f, QueueMode.PlayNow);
		// CompleteOthers holds Idle01 until the flamer clip ends, so the actor returns to idle by
		// itself.
		ZaelActor.animation.CrossFadeQueued("Idle01",      0.2f, QueueMode.CompleteOthers);
		
		yield return new WaitForSeconds(1f);
		Shot02Lights.SetActive(true);
		FlameEffect.SetActive(true);
		
		
		yield return new WaitForSeconds(3f);
		FlameEffect.SetActive(false);
		
		yield return new WaitForSeconds(Action02GenestealerAttacks);
		
		ZaelActor.animation.CrossFadeQueued("TvsGS-AttackFromBack",   0.2f, QueueMode.PlayNow);
		GenestealerActor.animation.CrossFadeQueued("TvsGS-AttackFromBack",   0.2f, QueueMode.PlayNow);
	}
}
