/*
 * Offers a button panel that cross-fades clips on the Animator object's legacy Animation
 * component, so the clips live on that object rather than on this one. The two turn buttons also
 * play a rotation clip on MyParent, and the reset button samples the start of the parent's
 * TurnLeft clip to restore its facing. Start does nothing, so no clip is started by this script
 * until a button is pressed.
 */
using UnityEngine;

public class TerminatorNoctisAnimation1 : MonoBehaviour
{
	public GameObject MyParent;
	public GameObject Animator;

	void Start ()
	{
	}

	void OnGUI ()
	{
		GUILayout.BeginArea (new Rect (16, 16, 200, 600));
		GUILayout.Label ("Noctis Animation");
		if (GUILayout.Button ("Idle")) {
			// Every button here uses QueueMode.PlayNow with a 0.4-second fade and queues no
			// follow-up clip, so what plays next depends only on the next click and the clip's own
			// settings.
			Animator.animation.CrossFadeQueued ("Idle01", 0.4f, QueueMode.PlayNow);
		}
		if (GUILayout.Button ("Assault Cannon Reload")) {
			Animator.animation.CrossFadeQueued ("AssaultCannonReload", 0.4f, QueueMode.PlayNow);
		}
		if (GUILayout.Button ("Assault Cannon Shoot")) {
			Animator.animation.CrossFadeQueued ("AssaultCannonShoot", 0.4f, QueueMode.PlayNow);
		}
		if (GUILayout.Button ("Close Door")) {
			Animator.animation.CrossFadeQueued ("CloseDoor", 0.4f, QueueMode.PlayNow);
		}
		if (GUILayout.Button ("Heavy Flamer Shoot")) {
			Animator.animation.CrossFadeQueued ("HeavyFlamerShoot", 0.4f, QueueMode.PlayNow);
		}
		if (GUILayout.Button ("Open Door")) {
			Animator.animation.CrossFadeQueued ("OpenDoor", 0.4f, QueueMode.PlayNow);
		}
		if (GUILayout.Button ("Psychic Attack")) {
			Animator.animation.CrossFadeQueued ("PsychicAttack", 0.4f, QueueMode.PlayNow);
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
		if (GUILayout.Button ("Start Overwatch")) {
			Animator.animation.CrossFadeQueued ("StartOverwatch", 0.4f, QueueMode.PlayNow);
		}
		if (GUILayout.Button ("Idle Overwatch")) {
			Animator.animation.CrossFadeQueued ("IdleOverwatch", 0.4f, QueueMode.PlayNow);
		}
		if (GUILayout.Button ("Stop Overwatch")) {
			Animator.animation.CrossFadeQueued ("StopOverwatch", 0.4f, QueueMode.PlayNow);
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
		if (GUILayout.Button ("Storm Bolter Shoot")) {
			Animator.animation.CrossFadeQueued ("StormBolterShoot", 0.4f, QueueMode.PlayNow);
		}
		if (GUILayout.Button ("Turn 90 Left")) {
			Animator.animation.CrossFadeQueued ("Turn90Left", 0.4f, QueueMode.PlayNow);
			// The body turn and the parent's clip start together and run on separate Animation
			// components.
			MyParent.animation.Play("TurnLeft");
		}
		if (GUILayout.Button ("Turn 90 Right")) {
			Animator.animation.CrossFadeQueued ("Turn90Right", 0.4f, QueueMode.PlayNow);
			MyParent.animation.Play("TurnRight");
		}
		if (GUILayout.Button ("Reset Direction & Position")) {
			// Only TurnLeft is sampled at time zero, so this restores the parent's facing from
			// that clip's first frame; no position clip is sampled here.
			MyParent.animation.Rewind();
			MyParent.animation.Play("TurnLeft");
			MyParent.animation.Sample();
			MyParent.animation.Stop();
		}
		GUILayout.EndArea ();
	}
}
