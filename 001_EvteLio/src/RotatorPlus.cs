/*
 * Spins an object in place around an axis at a speed picked once between the two limits,
 * optionally with a random size and a random axis.
 */
using UnityEngine;

public class RotatorPlus : MonoBehaviour 
{
	public float rotationSpeedMax;
	public float rotationSpeedMin;
	public Vector3 rotationAxis;
	public bool randomRotationAxis;
	public bool randomSize;
	private float rotationSpeed;
	
	void Start () 
	{
		if(randomSize)
		{
			float size = Random.Range(0.25f, 1.0f);
			transform.localScale *= size;
		}
		
		rotationSpeed = Random.Range(rotationSpeedMax, rotationSpeedMin);
		
		if(randomRotationAxis)
		{
			// Each component is 0.1 to 1, so the random axis is never zero and can be normalized.
			rotationAxis = new Vector3(Random.Range(0.1f,1.0f), Random.Range(0.1f,1.0f), Random.Range(0.1f,1.0f));
		}
		
		rotationAxis.Normalize();
	}
	
	void Update () 
	{
		// Rotating around its own position spins the object in place, at rotationSpeed degrees per
		// second.
		transform.RotateAround(transform.position, rotationAxis, rotationSpeed *Time.deltaTime);
	}
}
