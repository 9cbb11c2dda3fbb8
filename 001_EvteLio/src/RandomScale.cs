/*
 * Gives each instance a random size by scaling its local scale by 0.25 to 1. If it has an
 * Animator, it also gets a random playback speed between rotateMinSpeed and rotateMaxSpeed.
 */
using UnityEngine;

public class RandomScale : MonoBehaviour 
{
	private Animator _animator;
	public float rotateMinSpeed = 0.25f;
	public float rotateMaxSpeed = 1.0f;
	
	void Start () 
	{
		if (base.gameObject.GetComponent<Animator>() != null) 
		{
			_animator = base.gameObject.GetComponent<Animator>();
			_animator.speed = Random.Range(rotateMinSpeed, rotateMaxSpeed);
		}
		
		float size = Random.Range(0.25f, 1.0f);
		transform.localScale *= size;
	}
}
