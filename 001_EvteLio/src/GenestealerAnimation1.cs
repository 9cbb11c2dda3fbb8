/*
 * Drives a legacy Animation component from an on-screen button panel. Each button cross-fades one
 * of this object's own clips in, and the movement buttons also play a clip on MyParent's
 * Animation, so the parent's transform turns or shifts while the body clip plays. Most actions
 * then queue a return clip with QueueMode.CompleteOthers, so the model settles into an idle pose
 * once the action clips on this component finish. Start begins in "idle", and OnGUI handles every
 * click.
 */
using UnityEngine;

public class GenestealerAnimation1 : MonoBehaviour
{
	public GameObject MyParent;

	void Start ()
	{
		// Gives the model a pose before any button is pressed; every later change is a cross-fade
		// away from whatever is playing.
		animation.Play ("idle");
	}

	void OnGUI ()
	{
		// The panel is fixed at the top-left and is 250 by 700 pixels; buttons stack in the order
		// written, so reordering the if blocks reorders the panel.
		GUILayout.BeginArea (new Rect (16, 16, 250, 700));
		GUILayout.Label ("Genestealer Animation");
		if (GUILayout.Button ("Walkcycle")) {
				animation.CrossFadeQueued ("walkcycle", 0.4f, QueueMode.PlayNow);
		}
		if (GUILayout.Button ("Runcycle")) {
				animation.CrossFadeQueued ("runcycleInPlace", 0.2f, QueueMode.PlayNow);
		}
		if (GUILayout.Button ("Idle-00")) {
				animation.CrossFadeQueued ("idle", 0.2f, QueueMode.PlayNow);
		}
		if (GUILayout.Button ("Idle-01")) {
				animation.CrossFadeQueued ("idle-01", 0.2f, QueueMode.PlayNow);
		}
		if (GUILayout.Button ("Idle-02")) {
				animation.CrossFadeQueued ("idle-02", 0.2f, QueueMode.PlayNow);
		}
		if (GUILayout.Button ("Idle, Line of Sight")) {
				animation.CrossFadeQueued ("idleLOS", 0.2f, QueueMode.PlayNow);
		}
		if (GUILayout.Button ("Dodge Stormbolter")) {
				// This is a two-step chain: the dodge fades in now, and the CompleteOthers entry
				// waits until the clips on this component have stopped before fading to idleLOS.
				animation.CrossFadeQueued ("dodge", 0.2f, QueueMode.PlayNow);
			animation.CrossFadeQueued ("idleLOS", 0.4f, QueueMode.CompleteOthers);
		}
		if (GUILayout.Button ("Death by Storm Bolter-01")) {
				animation.CrossFadeQueued ("deathByStormBolter-01", 0.2f, QueueMode.PlayNow);
		}
		if (GUILayout.Button ("Death by Storm Bolter-02")) {
				animation.CrossFadeQueued ("deathByStormBolter-02", 0.2f, QueueMode.PlayNow);
		}
		if (GUILayout.Button ("Death by Storm Bolter-03")) {
				animation.CrossFadeQueued ("deathByStormBolter-03", 0.2f, QueueMode.PlayNow);
		}
		if (GUILayout.Button ("Death by Power Fist 01")) {
				animation.CrossFadeQueued ("deathByPowerFist-01", 0.2f, QueueMode.PlayNow);
		}
		if (GUILayout.Button ("Death by Power Sword 01")) {
				animation.CrossFadeQueued ("deathByPowerSword-01", 0.2f, QueueMode.PlayNow);
		}
		if (GUILayout.Button ("Death by Flames 01")) {
				animation.CrossFadeQueued ("deathByFlames", 0.2f, QueueMode.PlayNow);
		}
		if (GUILayout.Button ("Turn Left")) {
			animation.CrossFadeQueued("turnLeft", 0.4f, QueueMode.PlayNow);
			// MyParent's clip plays on a separate Animation component at the same moment as the
			// body clip; the CompleteOthers entry below only waits on this component's clips, not
			// on the parent's.
			MyParent.animation.Play("TurnLeft");
			animation.CrossFadeQueued ("idle", 0.4f, QueueMode.CompleteOthers);
		}
		if (GUILayout.Button ("Turn Right")) {
			animation.CrossFadeQueued("turnRight", 0.4f, QueueMode.PlayNow);
			MyParent.animation.Play("TurnRight");
			animation.CrossFadeQueued ("idle", 0.4f, QueueMode.CompleteOthers);
		}
		if (GUILayout.Button ("Turn Left 180 degrees")) {
			animation.CrossFadeQueued("turnLeft180", 0.2f, QueueMode.PlayNow);
			MyParent.animation.Play("TurnLeft180");
			animation.CrossFadeQueued ("idle", 0.2f, QueueMode.CompleteOthers);
		}
		if (GUILayout.Button ("Step Left")) {
			animation.CrossFadeQueued ("stepLeft", 0.2f, QueueMode.PlayNow);
			MyParent.animation.Play("JumpLeft");
			animation.CrossFadeQueued ("idle", 0.4f, QueueMode.CompleteOthers);
		}
		if (GUILayout.Button ("Step Right")) {
			animation.CrossFadeQueued ("stepRight", 0.2f, QueueMode.PlayNow);
			MyParent.animation.Play("JumpRight");
			animation.CrossFadeQueued ("idle", 0.4f, QueueMode.CompleteOthers);
		}
		if (GUILayout.Button ("Step Back")) {
			animation.CrossFadeQueued ("stepBack", 0.2f, QueueMode.PlayNow);
			MyParent.animation.Play("StepBack");
			animation.CrossFadeQueued ("idle", 0.4f, QueueMode.CompleteOthers);
		}
		if (GUILayout.Button ("Step Back-Left")) {
			animation.CrossFadeQueued ("stepBackLeft", 0.2f, QueueMode.PlayNow);
			MyParent.animation.Play("StepBackLeft");
			animation.CrossFadeQueued ("idleLOS", 0.2f, QueueMode.CompleteOthers);
		}
		if (GUILayout.Button ("Step Back-Right")) {
			animation.CrossFadeQueued ("stepBackRight", 0.2f, QueueMode.PlayNow);
			MyParent.animation.Play("StepBackRight");
			animation.CrossFadeQueued ("idle", 0.2f, QueueMode.CompleteOthers);
		}
		if (GUILayout.Button ("Run To Idle")) {
			// Play switches straight to the clip with no fade, unlike most buttons, before queuing
			// the fade to idleLOS.
			animation.Play ("runcycle");
			animation.CrossFadeQueued ("idleLOS", 0.2f, QueueMode.CompleteOthers);
		}
		if (GUILayout.Button ("Melee Kill 01")) {
			animation.Play ("meleeKill-01");
			animation.CrossFadeQueued ("idleLOS", 0.2f, QueueMode.CompleteOthers);
		}
		if (GUILayout.Button ("Melee Kill 02")) {
			animation.Play ("meleeKill-02");
			animation.CrossFadeQueued ("idleLOS", 0.2f, QueueMode.CompleteOthers);
		}
		if (GUILayout.Button ("Reset Direction & Position")) {
			// Returns MyParent to the start of its clips: Rewind sets clip time to zero, Play plus
			// Sample applies that first frame of TurnLeft to the transform, and Stop halts it; the
			// second pass does the same with JumpLeft.
			MyParent.animation.Rewind();
			MyParent.animation.Play("TurnLeft");
			MyParent.animation.Sample();
			MyParent.animation.Stop();
			MyParent.animation.Rewind();
			MyParent.animation.Play("JumpLeft");
			MyParent.animation.Sample();
			MyParent.animation.Stop();
		}
		GUILayout.EndArea ();
	}
}
