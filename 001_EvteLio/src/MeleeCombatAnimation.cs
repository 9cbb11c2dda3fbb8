/*
 * On-screen panel for previewing melee animations between a power fist character, a power sword
 * character and a genestealer. Each button enables the characters it needs and then calls
 * CrossFadeQueued. PlayNow clips start at once with a 0.2 second blend, while CompleteOthers clips
 * wait until the clips before them finish. Each button therefore plays a short chain ending in an
 * idle or death pose. A separate button cycles the corridor walls on and off.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class MeleeCombatAnimation : MonoBehaviour
{
	public GameObject Corridor;
	public GameObject PowerFistCharacter;
	public GameObject PowerFistHand;
	public GameObject PowerSwordCharacter;
	public GameObject PowerSwordHand;
	public GameObject GenestealerCharacter;
	public GameObject GenestealerVictimCharacter;
	
	public GameObject stormBolter;
	public GameObject powerSword;
	
	private int corridorState;
	
	private void Start()
	{
		// The scene opens on the power fist setup with the walls hidden, which matches
		// corridorState 0.
		Corridor.SetActive(false);

		PowerFistCharacter.SetActive(true);
		PowerSwordCharacter.SetActive(false);
	}
	
	private void OnGUI()
	{
		GUILayout.BeginArea(new Rect(16, 16, 200, 500));
		
		GUILayout.Label("Combat Animation");
		
		if (GUILayout.Button("Terminator Power Fist 01"))
		{
			PowerFistCharacter.SetActive(true);
			PowerSwordCharacter.SetActive(false);

			GenestealerCharacter.animation.CrossFadeQueued("deathByPowerFist-02", 0.2f, QueueMode.PlayNow);

			PowerFistCharacter.animation.CrossFadeQueued("MeleePowerFistPunch-01", 0.2f, QueueMode.PlayNow);
			// Queued after the punch, so the character returns to its idle pose once the punch
			// ends.
			PowerFistCharacter.animation.CrossFadeQueued("Idle01", 0.2f, QueueMode.CompleteOthers);
		}
		
		if (GUILayout.Button("Terminator Power Sword 01"))
		{
			PowerFistCharacter.SetActive(false);
			PowerSwordCharacter.SetActive(true);

			GenestealerCharacter.animation.CrossFadeQueued("deathByPowerSword-01", 0.2f, QueueMode.PlayNow);
			PowerSwordCharacter.animation.CrossFadeQueued("PowerSwordStab", 0.2f, QueueMode.PlayNow);
			PowerSwordCharacter.animation.CrossFadeQueued("Idle01", 0.2f, QueueMode.CompleteOthers);
		}
		
		if (GUILayout.Button("Genestealer MeleeKill-01"))
		{
			PowerFistCharacter.SetActive(false);
			PowerSwordCharacter.SetActive(false);
			
			// Nothing in this script deactivates the victim, so it stays visible once any
			// genestealer button has been pressed.
			GenestealerVictimCharacter.SetActive(true);

			GenestealerCharacter.animation.CrossFadeQueued("meleeKill-01", 0.2f, QueueMode.PlayNow);
			GenestealerCharacter.animation.CrossFadeQueued("idleLOS", 0.2f, QueueMode.CompleteOthers);

			PowerFistCharacter.animation.CrossFadeQueued("FrontMeleeDeath", 0.2f, QueueMode.PlayNow);
		}
		
		if (GUILayout.Button("Genestealer MeleeKill-02"))
		{
			PowerFistCharacter.SetActive(false);
			PowerSwordCharacter.SetActive(false);

			GenestealerVictimCharacter.SetActive(true);

			GenestealerCharacter.animation.CrossFadeQueued("meleeKill-02", 0.2f, QueueMode.PlayNow);
			GenestealerCharacter.animation.CrossFadeQueued("idleLOS", 0.2f, QueueMode.CompleteOthers);

			PowerFistCharacter.animation.CrossFadeQueued("FrontMeleeDeath", 0.2f, QueueMode.PlayNow);
		}
		
		if (GUILayout.Button("PF vs GS: GS Wins"))
		{
			PowerFistCharacter.SetActive(false);
			PowerSwordCharacter.SetActive(false);

			GenestealerVictimCharacter.SetActive(true);

			GenestealerCharacter.animation.CrossFadeQueued("PFvsGS-01", 0.2f, QueueMode.PlayNow);
			// Both this clip and the next wait for the clips before them, so the genestealer plays
			// the clash, then the kill, then returns to idle.
			GenestealerCharacter.animation.CrossFadeQueued("meleeKill-02", 0.2f, QueueMode.CompleteOthers);
			GenestealerCharacter.animation.CrossFadeQueued("idleLOS", 0.2f, QueueMode.CompleteOthers);

			PowerFistCharacter.animation.CrossFadeQueued("PFvsGS-01", 0.2f, QueueMode.PlayNow);
			PowerFistCharacter.animation.CrossFadeQueued("FrontMeleeDeath", 0.2f, QueueMode.CompleteOthers);
		}
		
		if (GUILayout.Button("PF vs GS: PF Wins"))
		{
			PowerFistCharacter.SetActive(false);
			PowerSwordCharacter.SetActive(false);

			GenestealerVictimCharacter.SetActive(true);

			GenestealerCharacter.animation.CrossFadeQueued("PFvsGS-01", 0.2f, QueueMode.PlayNow);
			GenestealerCharacter.animation.CrossFadeQueued("deathByPowerFist-01", 0.2f, QueueMode.CompleteOthers);

			PowerFistCharacter.animation.CrossFadeQueued("PFvsGS-01", 0.2f, QueueMode.PlayNow);
			PowerFistCharacter.animation.CrossFadeQueued("MeleePowerFistPunch-01", 0.2f, QueueMode.CompleteOthers);
			PowerFistCharacter.animation.CrossFadeQueued("Idle01", 0.2f, QueueMode.CompleteOthers);
		}
		if (GUILayout.Button("PF vs GS: Draw"))
		{
			PowerFistCharacter.SetActive(false);
			PowerSwordCharacter.SetActive(false);

			GenestealerVictimCharacter.SetActive(true);

			GenestealerCharacter.animation.CrossFadeQueued("PFvsGS-01", 0.2f, QueueMode.PlayNow);
			GenestealerCharacter.animation.CrossFadeQueued("idleLOS", 0.2f, QueueMode.CompleteOthers);

			PowerFistCharacter.animation.CrossFadeQueued("PFvsGS-01", 0.2f, QueueMode.PlayNow);
			PowerFistCharacter.animation.CrossFadeQueued("Idle01", 0.2f, QueueMode.CompleteOthers);
		}
		
		if (GUILayout.Button("Corridor Walls On/Off"))
		{
			// The click only advances the counter; the checks below run on every OnGUI call and
			// apply it.
			corridorState += 1;
		}
		if (corridorState == 0)
		{
			Corridor.SetActive(false);
		}
		if (corridorState == 1)
		{
			Corridor.SetActive(true);
		}
		// Trace: the walls are on at 1 and a click makes 2, which this resets to 0. The walls are
		// hidden on the next OnGUI call, because the 0 check above already ran in this one.
		if (corridorState == 2)
		{
			corridorState = 0;
		}
		
		GUILayout.EndArea();
	}
}
