/*
 * Debug panel that moves a unit along the negative x axis, using a looping walk clip or an
 * in-place run clip. The unit jumps back to its start position after every 20 units. Stop resets
 * speed, position and animation, and each move button calls it first, so only one of this
 * component's movement coroutines runs at a time.
 */
using UnityEngine;
using System.Collections;
using GarroTix.Core;

public class TestGSMovement : MonoBehaviour {

	public Animation unitAnim;

	Vector3 initialPosition;
	/// <summary>
	/// Units per second: 1.75 when walking, set to 5 for running, and changed by 0.005 with each +
	/// or - click.
	/// </summary>
	float speed = 1.75f;

	void Start() {
		unitAnim.CrossFadeQueued("idle", 0.4f, QueueMode.PlayNow);
		
		initialPosition = transform.position;
	}

	void Stop() {
		StopAllCoroutines();
		speed = 1.75f;
		transform.position = initialPosition;
		unitAnim.CrossFade("idle", 0.2f);
	}

	void OnGUI() {
		GUILayout.BeginArea(new Rect(Screen.width - 200, 16, 200, 300));
		GUILayout.Label("Genestealer Animation");

		if (GUILayout.Button("Move !")) {
			Stop();
			StartCoroutine(TestWalkCoroutine());
		}

		if (GUILayout.Button("Run !")) {
			Stop();
			speed = 5f;
			StartCoroutine(TestRunCoroutine());
		}

		if (GUILayout.Button("Stop!")) {
			Stop();
		}

		if (GUILayout.Button("+")) {
			speed += 0.005f;
		}

		if (GUILayout.Button("-")) {
			speed -= 0.005f;
		}

		GUILayout.Label("SPEED: " + speed);

		GUILayout.EndArea();
	}
	
	IEnumerator TestWalkCoroutine() {
		unitAnim.Play("walkcycle");
		
		float travelDist = 0;
		
		// Loops until Stop cancels it with StopAllCoroutines.
		while (true) {
			if (travelDist >= 20) {
				transform.position = initialPosition;
				travelDist = 0;
			}
			
			// A step independent of frame rate; e.g. at 60 fps and 1.75 units/s, the unit moves
			// about 0.029 units per frame.
			float d = Time.deltaTime * speed;
			travelDist += d;
			transform.position -= Vector3.right * d;
			yield return new WaitForEndOfFrame();
		}
	}

	IEnumerator TestRunCoroutine() {
		unitAnim.Play("runcycleInPlace");
		
		float travelDist = 0;
		
		while (true) {
			// After 20 units the run starts over from the start position, as the walk does.
			if (travelDist >= 20) {
				transform.position = initialPosition;
				travelDist = 0;
			}
			
			float d = Time.deltaTime * speed;
			travelDist += d;
			transform.position -= Vector3.right * d;
			yield return new WaitForEndOfFrame();
		}
	}
}
