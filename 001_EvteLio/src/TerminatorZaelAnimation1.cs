/*
 * Cross-fades clips on the Animator object's legacy Animation component from a top-left button
 * panel, and the two turn buttons also play a rotation clip on MyParent. Unlike the Noctis panel,
 * Start plays Idle01, so the model has a pose before any click.
 */
using UnityEngine;

public class TerminatorZaelAnimation1 : MonoBehaviour
{
	public GameObject MyParent;
	public GameObject Animator;

	void Start ()
	{
		// Plays at once with no fade; the Idle button later fades back to this same clip.
		Animator.animation.Play ("Idle01");
	}

	void OnGUI ()
	{
		GUILayout.BeginArea (new Rect (16, 16, 200, 600));
		GUILayout.Label ("Noctis Animation");
		if (GUILayout.Button ("Idle")) {
			Animator.animation.CrossFadeQueued ("Idle01", 0.4f, QueueMode.PlayNow);
		}
		if (GUILayout.Button ("Open Door")) {
			Animator.animation.CrossFadeQueued ("OpenDoor", 0.4f, QueueMode.PlayNow);
		}
		if (GUILayout.Button ("Close Door")) {
			Animator.animation.CrossFadeQueued ("CloseDoor", 0.4f, QueueMode.PlayNow);
		}
		if (GUILayout.Button ("Heavy Flamer Shoot")) {
			Animator.animation.CrossFadeQueued ("HeavyFlamerShoot", 0.4f, QueueMode.PlayNow);
		}
		if (GUILayout.Button ("Reverse Start Walk")) {
			Animator.animation.CrossFadeQueued ("ReverseStartWalk", 0.4f, QueueMode.PlayNow);
		}
		if (GUILayout.Button ("Reverse Walk Cycle")) {
			Animator.animation.CrossFadeQueued ("ReverseWalkCycle", 0.4f, QueueMode.PlayNow);
		}
		if (GUILayout.Button ("Reverse Stop Walk")) {
			Animator.animation.CrossFadeQueued ("ReverseStopWalk", 0.4f, QueueMode.PlayNow);
		}
		if (GUILayout.Button ("Start Walk")) {
			Animator.animation.CrossFadeQueued ("StartWalk", 0.4f, QueueMode.PlayNow);
		}
		if (GUILayout.Button ("Walkcycle")) {
				Animator.animation.CrossFadeQueued ("WalkCycle", 0.4f, QueueMode.PlayNow);
		}
		if (GUILayout.Button ("Stop Walk")) {
			Animator.animation.CrossFadeQueued ("StopWalk", 0.4f, QueueMode.PlayNow);
		}
		if (GUILayout.Button ("Turn 90 Left")) {
			// The 0.4-second fade on the body clip and the parent's immediate Play both start in
			// the same click.
			Animator.animation.CrossFadeQueued ("Turn90Left", 0.4f, QueueMode.PlayNow);
			MyParent.animation.Play("TurnLeft");
		}
		if (GUILayout.Button ("Turn 90 Right")) {
			Animator.animation.CrossFadeQueued ("Turn90Right", 0.4f, QueueMode.PlayNow);
			MyParent.animation.Play("TurnRight");
		}
		if (GUILayout.Button ("Reset Direction & Position")) {
			// Rewind, Play, Sample and Stop apply the first frame of TurnLeft to MyParent,
			// restoring its starting facing without leaving the clip running.
			MyParent.animation.Rewind();
			MyParent.animation.Play("TurnLeft");
			MyParent.animation.Sample();
			MyParent.animation.Stop();
		}
		GUILayout.EndArea ();
	}
}
