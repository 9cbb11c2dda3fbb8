/*
 * Lets a user drive the Broodlord's clips from an on-screen button panel, starting it in its idle
 * clip. Movement and turn buttons play a named clip on MyParent alongside the matching body clip,
 * then queue idle to follow once the move completes. The other buttons play body clips alone, some
 * returning to idle afterwards. The reset button poses MyParent at the first frame of its StepBack
 * and then TurnLeft clips.
 */
using UnityEngine;

public class BroodlordAnimation1 : MonoBehaviour {
	
	/// <summary>
	/// Its Animation component plays the Step and Turn clips that the buttons pair with the
	/// matching body clips.
	/// </summary>
	public GameObject MyParent;
	
	// Use this for initialization
	void Start () 
	{
		animation.Play("idle_bl");
	}
	
	void OnGUI()
	{
		GUILayout.BeginArea(new Rect(16, 16, 250, 700));
		GUILayout.Label("Broodlord Animation");
		if (GUILayout.Button("Walkcycle"))
			animation.CrossFadeQueued("walkcycle_bl", 0.4f, QueueMode.PlayNow);
		if (GUILayout.Button("Step Back"))
		{
			MyParent.animation.Play("StepBack");
			animation.CrossFadeQueued("stepBack_bl", 0.2f, QueueMode.PlayNow);
			// CompleteOthers holds idle back until the step clip has finished, so the Broodlord
			// returns to idle by itself; each step and turn button repeats this pattern.
			animation.CrossFadeQueued("idle_bl", 0.2f, QueueMode.CompleteOthers);
		}
		if (GUILayout.Button("Step Left"))
		{
			MyParent.animation.Play("StepLeft");
			animation.CrossFadeQueued("stepLeft_bl", 0.2f, QueueMode.PlayNow);
			animation.CrossFadeQueued("idle_bl", 0.2f, QueueMode.CompleteOthers);
		}
		if (GUILayout.Button("Step Right"))
		{
			MyParent.animation.Play("StepRight");
			animation.CrossFadeQueued("stepRight_bl", 0.2f, QueueMode.PlayNow);
			animation.CrossFadeQueued("idle_bl", 0.2f, QueueMode.CompleteOthers);
		}
		if (GUILayout.Button("Step Back Left"))
		{
			MyParent.animation.Play("StepBackLeft");
			animation.CrossFadeQueued("stepBackLeft_bl", 0.2f, QueueMode.PlayNow);
			animation.CrossFadeQueued("idle_bl", 0.2f, QueueMode.CompleteOthers);
		}
		if (GUILayout.Button("Step Back Right"))
		{
			MyParent.animation.Play("StepBackRight");
			animation.CrossFadeQueued("stepBackRight_bl", 0.2f, QueueMode.PlayNow);
			animation.CrossFadeQueued("idle_bl", 0.2f, QueueMode.CompleteOthers);
		}
		if (GUILayout.Button("Turn Left"))
		{
			MyParent.animation.Play("TurnLeft");
			animation.CrossFadeQueued("turnLeft_bl", 0.2f, QueueMode.PlayNow);
			animation.CrossFadeQueued("idle_bl", 0.2f, QueueMode.CompleteOthers);
		}
		if (GUILayout.Button("Turn Right"))
		{
			MyParent.animation.Play("TurnRight");
			animation.CrossFadeQueued("turnRight_bl", 0.2f, QueueMode.PlayNow);
			animation.CrossFadeQueued("idle_bl", 0.2f, QueueMode.CompleteOthers);
		}
		if (GUILayout.Button("Turn 180"))
		{
			MyParent.animation.Play("TurnLeft180");
			animation.CrossFadeQueued("turnLeft180_bl", 0.2f, QueueMode.PlayNow);
			animation.CrossFadeQueued("idle_bl", 0.2f, QueueMode.CompleteOthers);
		}
		if (GUILayout.Button("Idle"))
			animation.CrossFadeQueued("idle_bl", 0.4f, QueueMode.PlayNow);
		if (GUILayout.Button("Death By SB-00"))
			animation.CrossFadeQueued("deathByStormBolter_bl-00", 0.2f, QueueMode.PlayNow);
		if (GUILayout.Button("Melee Combo-00"))
		{
			animation.CrossFadeQueued("meleeCombo_bl-00", 0.2f, QueueMode.PlayNow);
			animation.CrossFadeQueued("idle_bl", 0.4f, QueueMode.CompleteOthers);
		}
		if (GUILayout.Button("Block"))
		{
			animation.CrossFadeQueued("block_bl", 0.2f, QueueMode.PlayNow);
			animation.CrossFadeQueued("idle_bl", 0.4f, QueueMode.CompleteOthers);
		}
		if (GUILayout.Button("Hibernating"))
			animation.CrossFadeQueued("hibernating_bl", 0.2f, QueueMode.PlayNow);
		if (GUILayout.Button("Reset Direction & Position"))
		{
			// Rewinding, playing and sampling a clip applies its first frame to MyParent, and Stop
			// halts it there; doing this for StepBack and then TurnLeft resets position and
			// rotation from those clips' starting keys. Sample comes after Play because it
			// evaluates only enabled states.
			MyParent.animation.Rewind();
			MyParent.animation.Play("StepBack");
			MyParent.animation.Sample();
			MyParent.animation.Stop();
			MyParent.animation.Rewind();
			MyParent.animation.Play("TurnLeft");
			MyParent.animation.Sample();
			MyParent.animation.Stop();
		}
		// Must pair with BeginArea above; every button is laid out inside that 250 by 700 area.
		GUILayout.EndArea();

		}
	}
