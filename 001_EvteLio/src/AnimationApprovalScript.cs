/*
 * Cycles through every animation clip on the Character object and, for melee clips, stages a
 * matching Terminator opponent and shows which clips are playing. Start launches a coroutine that
 * plays each clip in turn and writes its name into AnimationLabel. Update reads that shared field
 * each frame and, when it begins with "Melee-", splits it into the type, weapon, facing and
 * variation fields. Those fields then drive, in order, which weapon model is shown, where both
 * parents are placed and turned, and which mirrored clip the Terminator models play. OnGUI draws
 * AnimationLabel and the Terminator clip name recorded for the current weapon code.
 */
using UnityEngine;
using System.Collections;

public class AnimationApprovalScript : MonoBehaviour {
	
	
	
	/// <summary>
	/// Object whose Animation component supplies the clips that are cycled; the coroutine reads
	/// Character.animation, so this must be assigned and carry that component.
	/// </summary>
	public GameObject Character;
	/// <summary>
	/// Moved and turned by SetTerminatorFacing: it sits at the origin when the Character defends
	/// and two units out when it attacks.
	/// </summary>
	public GameObject CharacterParent;
	
	/// <summary>
	/// One model per weapon code; SetTerminatorWeapon leaves only the one matching MeleeWeapon
	/// active, and every branch there touches all seven, so all must be assigned.
	/// </summary>
	public GameObject TerminatorPowerFist;
	public GameObject TerminatorPowerSword;
	public GameObject TerminatorChainFist;
	public GameObject TerminatorThunderHammer;
	public GameObject TerminatorLightningClaws;
	public GameObject TerminatorForceAxe;
	public GameObject TerminatorGeneric;
	/// <summary>
	/// Moved and turned by SetTerminatorFacing as the mirror of CharacterParent: two units out when
	/// the Character defends, at the origin when it attacks.
	/// </summary>
	public GameObject TerminatorParent;
	
	/// <summary>
	/// Name of the clip the coroutine is playing; written by WaitUntilAnimationIsDone, parsed by
	/// Update and drawn by OnGUI.
	/// </summary>
	public string AnimationLabel;
	
	/// <summary>
	/// Parsed from AnimationLabel; the code compares MeleeType with ATT or DEF and MeleeFacing with
	/// FRONT, BACK, LEFT or RIGHT, and MeleeVariation is the optional fifth part or empty.
	/// </summary>
	public string MeleeType;
	public string MeleeWeapon;
	public string MeleeFacing;
	public string MeleeVariation;
	
	/// <summary>
	/// Last clip name each Terminator model was told to play, kept only so OnGUI can show it; stays
	/// null until a melee clip has been parsed.
	/// </summary>
	private string TerminatorPowerFistAnimation;
	private string TerminatorPowerSwordAnimation;
	private string TerminatorChainFistAnimation;
	private string TerminatorForceAxeAnimation;
	private string TerminatorThunderHammerAnimation;
	private string TerminatorLightningClawsAnimation;
	private string TerminatorGenericAnimation;
	
	// Makes a nice label that momentarily shows the currently playing animation
	void OnGUI()
	{
		// The Character's clip goes on the first text line; the Terminator line at y 32 is drawn
		// only when MeleeWeapon is one of the seven codes.
		GUI.Label(new Rect(16, 16, 250, 50), AnimationLabel);
		
		// Displays the Terminator animation currently playing
		if (MeleeWeapon == "PF")
		{
			// Each weapon code picks its own stored name, so the label matches the model
			// SetTerminatorWeapon made visible.
			GUI.Label(new Rect(16, 32, 250, 50), TerminatorPowerFistAnimation);
		}
		if (MeleeWeapon == "PS")
		{
			GUI.Label(new Rect(16, 32, 250, 50), TerminatorPowerSwordAnimation);
		}
		if (MeleeWeapon == "CF")
		{
			GUI.Label(new Rect(16, 32, 250, 50), TerminatorChainFistAnimation);
		}
		if (MeleeWeapon == "TH")
		{
			GUI.Label(new Rect(16, 32, 250, 50), TerminatorThunderHammerAnimation);
		}
		if (MeleeWeapon == "FA")
		{
			GUI.Label(new Rect(16, 32, 250, 50), TerminatorForceAxeAnimation);
		}
		if (MeleeWeapon == "LC")
		{
			GUI.Label(new Rect(16, 32, 250, 50), TerminatorLightningClawsAnimation);
		}
		if (MeleeWeapon == "GE")
		{
			GUI.Label(new Rect(16, 32, 250, 50), TerminatorGenericAnimation);
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Check for which weapon the Space Marine is supposed to use based on the currently playing animation
		if (AnimationLabel != null && AnimationLabel.StartsWith("Melee-", System.StringComparison.Ordinal))
		{
			// For "Melee-ATT-PF-FRONT-01" the split gives Melee, ATT, PF, FRONT, 01, so MeleeType
			// is ATT, MeleeWeapon PF, MeleeFacing FRONT and MeleeVariation 01; "Melee-DEF-TH-LEFT"
			// gives four parts and an empty variation. Labels need at least four dash-separated
			// parts for the index reads below.
			string[] MeleeSplit = AnimationLabel.Split('-');
			MeleeType = MeleeSplit[1];
			MeleeWeapon = MeleeSplit[2];
			SetTerminatorWeapon();
			MeleeFacing = MeleeSplit[3];
			// Facing needs both MeleeType and MeleeFacing, so it is applied only once the facing
			// has been read.
			SetTerminatorFacing();
			// A fifth part is taken as the variation; a four-part label clears it so an earlier
			// clip's variation is not carried into the new clip names.
			if (MeleeSplit.Length == 5)
			{
				MeleeVariation = MeleeSplit[4];
			}
			if (MeleeSplit.Length == 4)
			{
				MeleeVariation = string.Empty;
			}
			// Runs last because the clip names use all four fields; as Update repeats this every
			// frame, Play is called again each frame with the same names while AnimationLabel is
			// unchanged.
			SetTerminatorAnimation();
		}
	}
	
	/// <summary>
	/// Activates exactly one of the seven Terminator models for the parsed code, with GE selecting
	/// the generic model; an unrecognised code matches no branch and leaves the previous model
	/// showing.
	/// </summary>
	void SetTerminatorWeapon()
	{
		if (MeleeWeapon == "GE")
		{
			TerminatorPowerFist.SetActive(false);
			TerminatorPowerSword.SetActive(false);
			TerminatorChainFist.SetActive(false);
			TerminatorThunderHammer.SetActive(false);
			TerminatorLightningClaws.SetActive(false);
			TerminatorForceAxe.SetActive(false);
			TerminatorGeneric.SetActive(true);
		}
		if (MeleeWeapon == "PF")
		{
			TerminatorPowerFist.SetActive(true);
			TerminatorPowerSword.SetActive(false);
			TerminatorChainFist.SetActive(false);
			TerminatorThunderHammer.SetActive(false);
			TerminatorLightningClaws.SetActive(false);
			TerminatorForceAxe.SetActive(false);
			TerminatorGeneric.SetActive(false);
		}
		if (MeleeWeapon == "PS")
		{
			TerminatorPowerFist.SetActive(false);
			TerminatorPowerSword.SetActive(true);
			TerminatorChainFist.SetActive(false);
			TerminatorThunderHammer.SetActive(false);
			TerminatorLightningClaws.SetActive(false);
			TerminatorForceAxe.SetActive(false);
			TerminatorGeneric.SetActive(false);
		}
		if (MeleeWeapon == "CF")
		{
			TerminatorPowerFist.SetActive(false);
			TerminatorPowerSword.SetActive(false);
			TerminatorChainFist.SetActive(true);
			TerminatorThunderHammer.SetActive(false);
			TerminatorLightningClaws.SetActive(false);
			TerminatorForceAxe.SetActive(false);
			TerminatorGeneric.SetActive(false);
		}
		if (MeleeWeapon == "TH")
		{
			TerminatorPowerFist.SetActive(false);
			TerminatorPowerSword.SetActive(false);
			TerminatorChainFist.SetActive(false);
			TerminatorThunderHammer.SetActive(true);
			TerminatorLightningClaws.SetActive(false);
			TerminatorForceAxe.SetActive(false);
			TerminatorGeneric.SetActive(false);
		}
		if (MeleeWeapon == "LC")
		{
			TerminatorPowerFist.SetActive(false);
			TerminatorPowerSword.SetActive(false);
			TerminatorChainFist.SetActive(false);
			TerminatorThunderHammer.SetActive(false);
			TerminatorLightningClaws.SetActive(true);
			TerminatorForceAxe.SetActive(false);
			TerminatorGeneric.SetActive(false);
		}
		if (MeleeWeapon == "FA")
		{
			TerminatorPowerFist.SetActive(false);
			TerminatorPowerSword.SetActive(false);
			TerminatorChainFist.SetActive(false);
			TerminatorThunderHammer.SetActive(false);
			TerminatorLightningClaws.SetActive(false);
			TerminatorForceAxe.SetActive(true);
			TerminatorGeneric.SetActive(false);
		}
	}
	
	/// <summary>
	/// Whichever side defends stays at the origin with no rotation, and the other is set two units
	/// away on the facing side and turned to look back at the origin. For FRONT and DEF the
	/// Terminator goes to (0,0,2) with yaw 180, so it faces down negative z toward the Character. A
	/// type other than ATT or DEF, or an unknown facing, changes nothing.
	/// </summary>
	void SetTerminatorFacing()
	{
		// Facing Front and Defending
		if (MeleeFacing == "FRONT" && MeleeType == "DEF")
		{
			TerminatorParent.transform.position = new Vector3(0, 0, 2);
			TerminatorParent.transform.eulerAngles = new Vector3(0, 180, 0);
			CharacterParent.transform.position = new Vector3(0, 0, 0);
			CharacterParent.transform.eulerAngles = new Vector3(0, 0, 0);
		}
		// Facing Back and Defending
		if (MeleeFacing == "BACK" && MeleeType == "DEF")
		{
			TerminatorParent.transform.position = new Vector3(0, 0, -2);
			TerminatorParent.transform.eulerAngles = new Vector3(0, 0, 0);
			CharacterParent.transform.position = new Vector3(0, 0, 0);
			CharacterParent.transform.eulerAngles = new Vector3(0, 0, 0);
		}
		// Facing Left and Defending
		if (MeleeFacing == "LEFT" && MeleeType == "DEF")
		{
			TerminatorParent.transform.position = new Vector3(-2, 0, 0);
			TerminatorParent.transform.eulerAngles = new Vector3(0, 90, 0);
			CharacterParent.transform.position = new Vector3(0, 0, 0);
			CharacterParent.transform.eulerAngles = new Vector3(0, 0, 0);
		}
		// Facing Right and Defending
		if (MeleeFacing == "RIGHT" && MeleeType == "DEF")
		{
			TerminatorParent.transform.position = new Vector3(2, 0, 0);
			TerminatorParent.transform.eulerAngles = new Vector3(0, -90, 0);
			CharacterParent.transform.position = new Vector3(0, 0, 0);
			CharacterParent.transform.eulerAngles = new Vector3(0, 0, 0);
		}
		// Facing Front and Attacking
		if (MeleeFacing == "FRONT" && MeleeType == "ATT")
		{
			CharacterParent.transform.position = new Vector3(0, 0, 2);
			CharacterParent.transform.eulerAngles = new Vector3(0, 180, 0);
			TerminatorParent.transform.position = new Vector3(0, 0, 0);
			TerminatorParent.transform.eulerAngles = new Vector3(0, 0, 0);
		}
		// Facing Back and Attacking
		if (MeleeFacing == "BACK" && MeleeType == "ATT")
		{
			CharacterParent.transform.position = new Vector3(0, 0, -2);
			CharacterParent.transform.eulerAngles = new Vector3(0, 0, 0);
			TerminatorParent.transform.position = new Vector3(0, 0, 0);
			TerminatorParent.transform.eulerAngles = new Vector3(0, 0, 0);
		}
		// Facing Left and Attacking
		if (MeleeFacing == "LEFT" && MeleeType == "ATT")
		{
			CharacterParent.transform.position = new Vector3(-2, 0, 0);
			CharacterParent.transform.eulerAngles = new Vector3(0, 90, 0);
			TerminatorParent.transform.position = new Vector3(0, 0, 0);
			TerminatorParent.transform.eulerAngles = new Vector3(0, 0, 0);
		}
		// Facing Right and Attacking
		if (MeleeFacing == "RIGHT" && MeleeType == "ATT")
		{
			CharacterParent.transform.position = new Vector3(2, 0, 0);
			CharacterParent.transform.eulerAngles = new Vector3(0, -90, 0);
			TerminatorParent.transform.position = new Vector3(0, 0, 0);
			TerminatorParent.transform.eulerAngles = new Vector3(0, 0, 0);
		}
	}
	
	/// <summary>
	/// Plays the mirrored clip on all seven Terminator models, active or not: when the Character
	/// defends they play the ATT clip, and the reverse. The name joins Melee, the opposite type,
	/// the weapon code, the facing and any variation with dashes, so for a Character clip
	/// "Melee-DEF-CF-LEFT-02" the chain fist model plays "Melee-ATT-CF-LEFT-02". If MeleeType is
	/// neither ATT nor DEF, nothing plays and the stored names keep their old values.
	/// </summary>
	void SetTerminatorAnimation()
	{
		// Power Fist
		// Defend
		if (MeleeType == "DEF" && MeleeVariation != string.Empty)
		{
			TerminatorPowerFist.animation.Play("Melee-ATT-PF" + "-" + MeleeFacing + "-" + MeleeVariation);
			// The same string is both played and stored, so OnGUI shows exactly the name that was
			// requested.
			TerminatorPowerFistAnimation = "Melee-ATT-PF" + "-" + MeleeFacing + "-" + MeleeVariation;
		}
		if (MeleeType == "DEF" && MeleeVariation == string.Empty)
		{
			// The four-part form has no trailing dash; appending the empty string leaves the name
			// unchanged.
			TerminatorPowerFist.animation.Play("Melee-ATT-PF" + "-" + MeleeFacing + "");
			TerminatorPowerFistAnimation = "Melee-ATT-PF" + "-" + MeleeFacing;
		}
		// Attack
		if (MeleeType == "ATT" && MeleeVariation != string.Empty)
		{
			TerminatorPowerFist.animation.Play("Melee-DEF-PF" + "-" + MeleeFacing + "-" + MeleeVariation);
			TerminatorPowerFistAnimation = "Melee-DEF-PF" + "-" + MeleeFacing + "-" + MeleeVariation;
		}
		if (MeleeType == "ATT" && MeleeVariation == string.Empty)
		{
			TerminatorPowerFist.animation.Play("Melee-DEF-PF" + "-" + MeleeFacing + "");
			TerminatorPowerFistAnimation = "Melee-DEF-PF" + "-" + MeleeFacing;
		}
		
		// Power Sword
		// Defend
		if (MeleeType == "DEF" && MeleeVariation != string.Empty)
		{
			TerminatorPowerSword.animation.Play("Melee-ATT-PS" + "-" + MeleeFacing + "-" + MeleeVariation);
			TerminatorPowerSwordAnimation = "Melee-ATT-PS" + "-" + MeleeFacing + "-" + MeleeVariation;
		}
		if (MeleeType == "DEF" && MeleeVariation == string.Empty)
		{
			TerminatorPowerSword.animation.Play("Melee-ATT-PS" + "-" + MeleeFacing + "");
			TerminatorPowerSwordAnimation = "Melee-ATT-PS" + "-" + MeleeFacing;
		}
		// Attack
		if (MeleeType == "ATT" && MeleeVariation != string.Empty)
		{
			TerminatorPowerSword.animation.Play("Melee-DEF-PS" + "-" + MeleeFacing + "-" + MeleeVariation);
			TerminatorPowerSwordAnimation = "Melee-DEF-PS" + "-" + MeleeFacing + "-" + MeleeVariation;
		}
		if (MeleeType == "ATT" && MeleeVariation == string.Empty)
		{
			TerminatorPowerSword.animation.Play("Melee-DEF-PS" + "-" + MeleeFacing + "");
			TerminatorPowerSwordAnimation = "Melee-DEF-PS" + "-" + MeleeFacing;
		}
		
		// Chain Fist
		// Defend
		if (MeleeType == "DEF" && MeleeVariation != string.Empty)
		{	
			TerminatorChainFist.animation.Play("Melee-ATT-CF" + "-" + MeleeFacing + "-" + MeleeVariation);
			TerminatorChainFistAnimation = "Melee-ATT-CF" + "-" + MeleeFacing + "-" + MeleeVariation;
		}
		if (MeleeType == "DEF" && MeleeVariation == string.Empty)
		{	
			TerminatorChainFist.animation.Play("Melee-ATT-CF" + "-" + MeleeFacing + "");
			TerminatorChainFistAnimation = "Melee-ATT-CF" + "-" + MeleeFacing;
		}
		// Attack
		if (MeleeType == "ATT" && MeleeVariation != string.Empty)
		{
			TerminatorChainFist.animation.Play("Melee-DEF-CF" + "-" + MeleeFacing + "-" + MeleeVariation);
			TerminatorChainFistAnimation = "Melee-DEF-CF" + "-" + MeleeFacing + "-" + MeleeVariation;
		}
		if (MeleeType == "ATT" && MeleeVariation == string.Empty)
		{
			TerminatorChainFist.animation.Play("Melee-DEF-CF" + "-" + MeleeFacing + "");
			TerminatorChainFistAnimation = "Melee-DEF-CF" + "-" + MeleeFacing;
		}
		
		// Thunder Hammer
		// Defend
		if (MeleeType == "DEF" && MeleeVariation != string.Empty)
		{
			TerminatorThunderHammer.animation.Play("Melee-ATT-TH" + "-" + MeleeFacing + "-" + MeleeVariation);
			TerminatorThunderHammerAnimation = "Melee-ATT-TH" + "-" + MeleeFacing + "-" + MeleeVariation;
		}
		if (MeleeType == "DEF" && MeleeVariation == string.Empty)
		{
			TerminatorThunderHammer.animation.Play("Melee-ATT-TH" + "-" + MeleeFacing + "");
			TerminatorThunderHammerAnimation = "Melee-ATT-TH" + "-" + MeleeFacing;
		}
		// Attack
		if (MeleeType == "ATT" && MeleeVariation != string.Empty)
		{
			TerminatorThunderHammer.animation.Play("Melee-DEF-TH" + "-" + MeleeFacing + "-" + MeleeVariation);
			TerminatorThunderHammerAnimation = "Melee-DEF-TH" + "-" + MeleeFacing + "-" + MeleeVariation;
		}
		if (MeleeType == "ATT" && MeleeVariation == string.Empty)
		{
			TerminatorThunderHammer.animation.Play("Melee-DEF-TH" + "-" + MeleeFacing + "");
			TerminatorThunderHammerAnimation = "Melee-DEF-TH" + "-" + MeleeFacing;
		}
		
		// Lightning Claws
		// Defend
		if (MeleeType == "DEF" && MeleeVariation != string.Empty)
		{
			TerminatorLightningClaws.animation.Play("Melee-ATT-LC" + "-" + MeleeFacing + "-" + MeleeVariation);
			TerminatorLightningClawsAnimation = "Melee-ATT-LC" + "-" + MeleeFacing + "-" + MeleeVariation;
		}
		if (MeleeType == "DEF" && MeleeVariation == string.Empty)
		{
			TerminatorLightningClaws.animation.Play("Melee-ATT-LC" + "-" + MeleeFacing + "");
			TerminatorLightningClawsAnimation = "Melee-ATT-LC" + "-" + MeleeFacing;
		}
		// Attack
		if (MeleeType == "ATT" && MeleeVariation != string.Empty)
		{
			TerminatorLightningClaws.animation.Play("Melee-DEF-LC" + "-" + MeleeFacing + "-" + MeleeVariation);
			TerminatorLightningClawsAnimation = "Melee-DEF-LC" + "-" + MeleeFacing + "-" + MeleeVariation;
		}
		if (MeleeType == "ATT" && MeleeVariation == string.Empty)
		{
			TerminatorLightningClaws.animation.Play("Melee-DEF-LC" + "-" + MeleeFacing + "");
			TerminatorLightningClawsAnimation = "Melee-DEF-LC" + "-" + MeleeFacing;
		}
		
		// Force Axe
		// Defend
		if (MeleeType == "DEF" && MeleeVariation != string.Empty)
		{
			TerminatorForceAxe.animation.Play("Melee-ATT-FA" + "-" + MeleeFacing + "-" + MeleeVariation);
			TerminatorForceAxeAnimation = "Melee-ATT-FA" + "-" + MeleeFacing + "-" + MeleeVariation;
		}
		if (MeleeType == "DEF" && MeleeVariation == string.Empty)
		{
			TerminatorForceAxe.animation.Play("Melee-ATT-FA" + "-" + MeleeFacing + "");
			TerminatorForceAxeAnimation = "Melee-ATT-FA" + "-" + MeleeFacing;
		}
		// Attack
		if (MeleeType == "ATT" && MeleeVariation != string.Empty)
		{
			TerminatorForceAxe.animation.Play("Melee-DEF-FA" + "-" + MeleeFacing + "-" + MeleeVariation);
			TerminatorForceAxeAnimation = "Melee-DEF-FA" + "-" + MeleeFacing + "-" + MeleeVariation;
		}
		if (MeleeType == "ATT" && MeleeVariation == string.Empty)
		{
			TerminatorForceAxe.animation.Play("Melee-DEF-FA" + "-" + MeleeFacing + "");
			TerminatorForceAxeAnimation = "Melee-DEF-FA" + "-" + MeleeFacing;
		}
		
		// Generic
		// Defend
		if (MeleeType == "DEF" && MeleeVariation != string.Empty)
		{
			// The generic model is driven with the power fist (PF) clip names, not GE ones, so
			// OnGUI shows PF names while the weapon code is GE.
			TerminatorGeneric.animation.Play("Melee-ATT-PF" + "-" + MeleeFacing + "-" + MeleeVariation);
			TerminatorGenericAnimation = "Melee-ATT-PF" + "-" + MeleeFacing + "-" + MeleeVariation;
		}
		if (MeleeType == "DEF" && MeleeVariation == string.Empty)
		{
			TerminatorGeneric.animation.Play("Melee-ATT-PF" + "-" + MeleeFacing + "");
			TerminatorGenericAnimation = "Melee-ATT-PF" + "-" + MeleeFacing;
		}
		// Attack
		if (MeleeType == "ATT" && MeleeVariation != string.Empty)
		{
			TerminatorGeneric.animation.Play("Melee-DEF-PF" + "-" + MeleeFacing + "-" + MeleeVariation);
			TerminatorGenericAnimation = "Melee-DEF-PF" + "-" + MeleeFacing + "-" + MeleeVariation;
		}
		if (MeleeType == "ATT" && MeleeVariation == string.Empty)
		{
			TerminatorGeneric.animation.Play("Melee-DEF-PF" + "-" + MeleeFacing + "");
			TerminatorGenericAnimation = "Melee-DEF-PF" + "-" + MeleeFacing;
		}
	}
	
	/// <summary>
	/// Starts the clip cycle once; it runs across frames and supplies the AnimationLabel that
	/// Update depends on.
	/// </summary>
	void Start()
	{
		StartCoroutine(WaitUntilAnimationIsDone());
	}
	
	/// <summary>
	/// Plays each clip on the Character once, in the component's enumeration order, then ends;
	/// AnimationLabel is left on the last clip, so if that was a melee clip Update keeps applying
	/// its setup afterwards.
	/// </summary>
	protected IEnumerator WaitUntilAnimationIsDone()
	{
		// The states are copied first so the loop walks a fixed list even if queued cross-fades
		// add states to the component while it plays.
		ArrayList clipStates = new ArrayList();
		foreach(AnimationState state in Character.animation)
		{
			clipStates.Add(state);
		}
		foreach(AnimationState anim in clipStates)
		{
			AnimationLabel = anim.name;
			// Length is in seconds; a 1.5 second clip is held for 1.7 seconds, giving each clip
			// 0.2 seconds beyond its length before the next cross-fade begins.
			float length = Character.animation[anim.name].length;
			Debug.Log("Playing " + anim.name + " for " + length + " second(s).");
			// PlayNow starts the 0.4 second cross-fade at once instead of waiting for the current
			// clip; the label is set first so Update parses the new name on the next frame.
			Character.animation.CrossFadeQueued(anim.name, 0.4f, QueueMode.PlayNow);
			yield return new WaitForSeconds (length + 0.2f);
		}
	}
}
