using UnityEngine;

public class AutoRotate : MonoBehaviour
{
	/// <summary>
	/// Rotation in degrees applied each fixed update.
	/// </summary>
	public Vector3 speed;
	
	/// <summary>
	/// Which space to rotate in.
	/// </summary>
	public Space space = Space.World;
	
	/// <summary>
	/// Runs at the fixed timestep, so the speed is per physics step, not per second.
	/// </summary>
	void FixedUpdate () {transform.Rotate(speed, space); }
}
