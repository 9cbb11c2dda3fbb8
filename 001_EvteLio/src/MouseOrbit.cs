/*
 * Orbits this camera around a target with the mouse, zooms with the scroll wheel, and moves the
 * target with WASD along the camera's own axes. Update moves the target first and LateUpdate then
 * places the camera, so the camera follows the target's position for that frame.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Orbit2")]
public class MouseOrbit : MonoBehaviour
{

	public Transform target;
	public float distance = 10.0f;

	public float xSpeed = 250.0f;

	public float ySpeed = 120.0f;

	public float yMinLimit = -20;

	public float yMaxLimit = 80;

	private float x = 0.0f;

	private float y = 0.0f;


	// Use this for initialization
	void  Start ()
	{
		// Yaw (x) and pitch (y) start from the current rotation, so the orbit begins where the
		// camera already faces.
		var angles = transform.eulerAngles;
		x = angles.y;
		y = angles.x;

		// Make the rigid body not change rotation

		if (rigidbody)
			rigidbody.freezeRotation = true;
	}

	void  Update ()
	{
		float moveScale = 3;
		// Holding left Shift cuts the target's speed from 3 to 0.3 units per second.
		if (Input.GetKey (KeyCode.LeftShift))
			moveScale = 0.3f;
		
		if (Input.GetKey (KeyCode.W)) {
			// Translating relative to this camera's transform means W pushes the target along the
			// camera's forward axis.
			target.transform.Translate (0, 0, moveScale * Time.deltaTime, transform);
		}
		if (Input.GetKey (KeyCode.S)) {
			target.transform.Translate (0, 0, -moveScale * Time.deltaTime, transform);
		}
		
		if (Input.GetKey (KeyCode.A)) {
			target.transform.Translate (-moveScale * Time.deltaTime, 0, 0, transform);
		}
		if (Input.GetKey (KeyCode.D)) {
			target.transform.Translate (moveScale * Time.deltaTime, 0, 0, transform);
		}
	}

	void  LateUpdate ()
	{
		if (target) {
			x += Input.GetAxis ("Mouse X") * xSpeed * 0.02f;
			y -= Input.GetAxis ("Mouse Y") * ySpeed * 0.02f;

			y = ClampAngle (y, yMinLimit, yMaxLimit);
			float scroll = Input.GetAxis ("Mouse ScrollWheel");
			distance += scroll;

			Quaternion rotation = Quaternion.Euler (y, x, 0);
			// The camera sits distance units behind the target along the rotated back axis; e.g.
			// distance 10 with no rotation puts it at target + (0, 0, -10).
			Vector3 position = rotation * new Vector3 (0.0f, 0.0f, -distance) + target.position;
			
			transform.rotation = rotation;
			transform.position = position;
		}
	}

	/// <summary>
	/// Wraps by one turn only when past ±360, then clamps into [min, max]; e.g. 400 becomes 40,
	/// which stays 40 under the default max of 80.
	/// </summary>
	static float ClampAngle (float angle, float min, float max)
	{
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;
		return Mathf.Clamp (angle, min, max);
	}
}
