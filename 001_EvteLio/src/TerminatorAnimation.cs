/*
 * Debug panel for a unit's animations. Its buttons cross-fade single clips, reset the position, or
 * run a scripted walk that moves the object 8 units forward through start, cycle and stop clips.
 * The text field's value scales both clip playback speed and movement speed for that walk.
 */
using UnityEngine;
using System.Collections;
using GarroTix.Core;

public class TerminatorAnimation : MonoBehaviour {

	Vector3 initialPosition;
	/// <summary>
	/// Parsed only when a walk starts; text that fails to parse falls back to 1.
	/// </summary>
	string scaleStr = "2"; //the speed scale to apply to animations

	void Start() {
		animation.CrossFadeQueued("Idle01", 0.4f, QueueMode.PlayNow);

		initialPosition = transform.position;
	}

	void OnGUI() {
		// A 200-pixel-wide panel anchored to the top-right corner.
		GUILayout.BeginArea(new Rect(Screen.width - 200, 16, 200, 300));
		GUILayout.Label("Terminator Animation");

		if (GUILayout.Button("Walk Cycle")) {
			// CompleteOthers queues the fade to begin once the clips already playing have
			// finished.
			animation.CrossFadeQueued("WalkCycle", 0.2f, QueueMode.CompleteOthers);
		}
		
		if (GUILayout.Button("Idle")) {
			animation.CrossFadeQueued ("Idle01", 0.2f, QueueMode.CompleteOthers);
		}
		
		if (GUILayout.Button("Shoot")) {
			animation.CrossFadeQueued("StormBolterShoot", 0.2f, QueueMode.CompleteOthers);
		}
		
		if (GUILayout.Button("Walk to Idle")) {
			StartCoroutine(TestWalkCoroutine());
		}

		if (GUILayout.Button("Reset position")) {
			transform.position = initialPosition;
		}

		GUILayout.Label("Move speed scale: ");
		scaleStr = GUILayout.TextField(scaleStr);

		GUILayout.EndArea();
	}

	IEnumerator TestWalkCoroutine() {
		float moveStartSpeed = 0.28f;
		float moveRegularSpeed = 0.51f;
		float startOnPlaceTime = 0.40f;

		const float moveDistance = 8f;
		float speedScale = 1f;

		try {
			speedScale = DataHelper.ParseFloat(scaleStr);
		} catch (System.Exception) {
			speedScale = 1f;
		}

		float moveSpeed;
		float length;
		float time;

		float remainDistance = moveDistance;
		
		animation["StartWalk"].speed = speedScale;
		animation.CrossFade("StartWalk", 0.2f);
		// Scaled clip length; e.g. a 1 s clip at scale 2 lasts 0.5 s.
		length = animation["StartWalk"].length / speedScale;
		moveSpeed = moveStartSpeed * speedScale;
		time = 0;
		while (time < length) {
			// The unit stays in place for the first 0.4 s of the start clip (divided by the
			// scale), then moves forward.
			if (time > startOnPlaceTime / speedScale) {
				float delta = moveSpeed * Time.deltaTime;
				transform.position += Vector3.forward * delta;
				remainDistance -= delta;
			}

			time += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		
		animation["WalkCycle"].speed = speedScale;
		animation.CrossFade("WalkCycle", 0.2f);
		moveSpeed = moveRegularSpeed * speedScale;
		// Covers whatever part of the 8 units the start phase left, at regular speed; e.g. 7 units
		// left at scale 1 takes 7 / 0.51 ≈ 13.7 s.
		length = remainDistance / (moveRegularSpeed * speedScale);
		time = 0;
		while (time < length) {
			float delta = moveSpeed * Time.deltaTime;
			transform.position += Vector3.forward * delta;
			remainDistance -= delta;

			time += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		animation.Stop();
		animation["StopWalk"].speed = speedScale;
		animation.CrossFade("StopWalk", 0.4f);
		// Waits out the stop clip's scaled length before going back to idle.
		yield return new WaitForSeconds(animation["StopWalk"].length / speedScale);
		
		animation.CrossFade("Idle01", 0.2f);
	}
}
