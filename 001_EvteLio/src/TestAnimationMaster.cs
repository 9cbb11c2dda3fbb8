/*
 * Acts as the scene's character selector. A panel at the top-right shows one of seven character
 * prefabs at a time and hands a shared set of weapon objects to that character's hand nodes. Start
 * and each character button follow the same pattern: they deactivate the other six prefabs,
 * activate the chosen one, then call SetWeapon with that character's weapon type and hand nodes.
 * SetWeapon reparents the single storm bolter, heavy flamer and power sword objects, so each
 * weapon moves from one character to another.
 */
using UnityEngine;

public class TestAnimationMaster : MonoBehaviour
{
	public GameObject GenestealerPrefab;
	public GameObject NoctisPrefab;
	public GameObject ZaelPrefab;
	public GameObject LorenzoPrefab;
	public GameObject BroodlordPrefab;
	public GameObject OmnioPrefab;
	public GameObject ServitorPrefab;
	/// <summary>
	/// These hand nodes are passed to SetWeapon as new parents for the weapon objects; a null one
	/// only produces a log message.
	/// </summary>
	public GameObject NoctisRightHand;
	public GameObject ZaelRightHand;
	public GameObject LorenzoRightHand;
	public GameObject LorenzoLeftHand;
	public GameObject OmnioRightHand;
	/// <summary>
	/// Single weapon objects shared by all characters; SetWeapon moves them between hands by
	/// reparenting.
	/// </summary>
	public GameObject stormBolter;
	public GameObject heavyFlamer;
	public GameObject powerSword;
	
	/// <summary>
	/// Selects which weapons SetWeapon shows; the explicit numbers are only compared for equality
	/// here.
	/// </summary>
	enum Weapon
	{
		None = 0,
		Bolter = 1,
		Flamer = 2,
		PowerSword = 3,
	}

	// Use this for initialization
	void Start ()
	{
		GenestealerPrefab.SetActive(false);
		NoctisPrefab.SetActive(true);
		ZaelPrefab.SetActive(false);
		LorenzoPrefab.SetActive(false);
		BroodlordPrefab.SetActive(false);
		OmnioPrefab.SetActive(false);
		ServitorPrefab.SetActive(false);
		// Matches the Noctis button, so the scene opens on Noctis holding the storm bolter.
		SetWeapon(Weapon.Bolter, NoctisRightHand, null);
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	void OnGUI ()
	{
		// Anchored to the right edge: on a 1280-pixel-wide screen the area starts at x = 1280 - 16
		// - 200 = 1064.
		GUILayout.BeginArea (new Rect (Screen.width - 16 - 200, 16, 200, 500));

		if(GUILayout.Button("Quit"))
		{
			Application.Quit();
		}

		GUILayout.Label ("Character");

		if (GUILayout.Button ("Noctis"))
		{
			GenestealerPrefab.SetActive(false);
			NoctisPrefab.SetActive(true);
			ZaelPrefab.SetActive(false);
			LorenzoPrefab.SetActive(false);
			BroodlordPrefab.SetActive(false);
			OmnioPrefab.SetActive(false);
			ServitorPrefab.SetActive(false);
			SetWeapon(Weapon.Bolter, NoctisRightHand, null);
		}
		if (GUILayout.Button ("Zael"))
		{
			GenestealerPrefab.SetActive(false);
			NoctisPrefab.SetActive(false);
			ZaelPrefab.SetActive(true);
			LorenzoPrefab.SetActive(false);
			BroodlordPrefab.SetActive(false);
			OmnioPrefab.SetActive(false);
			ServitorPrefab.SetActive(false);
			SetWeapon(Weapon.Flamer, ZaelRightHand, null);
		}
		if (GUILayout.Button ("Lorenzo"))
		{
			GenestealerPrefab.SetActive(false);
			NoctisPrefab.SetActive(false);
			ZaelPrefab.SetActive(false);
			LorenzoPrefab.SetActive(true);
			BroodlordPrefab.SetActive(false);
			OmnioPrefab.SetActive(false);
			ServitorPrefab.SetActive(false);
			SetWeapon(Weapon.PowerSword, LorenzoRightHand, LorenzoLeftHand);
		}
		if (GUILayout.Button ("Omnio"))
		{
			GenestealerPrefab.SetActive(false);
			NoctisPrefab.SetActive(false);
			ZaelPrefab.SetActive(false);
			LorenzoPrefab.SetActive(false);
			BroodlordPrefab.SetActive(false);
			OmnioPrefab.SetActive(true);
			ServitorPrefab.SetActive(false);
			SetWeapon(Weapon.Bolter, OmnioRightHand, null);
		}
		if (GUILayout.Button ("Genestealer"))
		{
			GenestealerPrefab.SetActive(true);
			NoctisPrefab.SetActive(false);
			ZaelPrefab.SetActive(false);
			LorenzoPrefab.SetActive(false);
			BroodlordPrefab.SetActive(false);
			OmnioPrefab.SetActive(false);
			ServitorPrefab.SetActive(false);
			// Characters given Weapon.None hide all three weapons; the null hands are never read
			// in that branch.
			SetWeapon(Weapon.None, null, null);
		}
		if (GUILayout.Button ("Broodlord"))
		{
			GenestealerPrefab.SetActive(false);
			NoctisPrefab.SetActive(false);
			ZaelPrefab.SetActive(false);
			LorenzoPrefab.SetActive(false);
			BroodlordPrefab.SetActive(true);
			OmnioPrefab.SetActive(false);
			ServitorPrefab.SetActive(false);
			SetWeapon(Weapon.None, null, null);
		}
		if (GUILayout.Button ("Servitor"))
		{
			GenestealerPrefab.SetActive(false);
			NoctisPrefab.SetActive(false);
			ZaelPrefab.SetActive(false);
			LorenzoPrefab.SetActive(false);
			BroodlordPrefab.SetActive(false);
			OmnioPrefab.SetActive(false);
			ServitorPrefab.SetActive(true);
			SetWeapon(Weapon.None, null, null);
		}

		GUILayout.EndArea ();
	}

	/// <summary>
	/// Activates the weapons for the chosen type and parents each shown weapon to a hand node,
	/// zeroing its local position and rotation so it sits at that node's origin and orientation.
	/// </summary>
	private void SetWeapon(Weapon weapon, GameObject currentModelRightHand, GameObject currentModelLeftHand)
	{
		if (weapon == Weapon.None)
		{
			stormBolter.SetActive (false);
			heavyFlamer.SetActive (false);
			powerSword.SetActive(false);
		}
		else if (weapon == Weapon.Bolter)
		{
			stormBolter.SetActive (true);
			heavyFlamer.SetActive (false);
			powerSword.SetActive (false);
			
			// With a null hand the weapon is still activated but stays under its previous parent,
			// and only a log line records it.
			if (currentModelRightHand != null)
			{
				stormBolter.transform.parent = currentModelRightHand.transform;
				stormBolter.transform.localPosition = Vector3.zero;
				stormBolter.transform.localRotation = Quaternion.identity;
			}
			else
			{
				Debug.Log ("RightHandWeaponNode not found");
			}
		}
		else if (weapon == Weapon.Flamer)
		{
			stormBolter.SetActive (false);
			heavyFlamer.SetActive (true);
			powerSword.SetActive (false);
			
			if (currentModelRightHand != null)
			{
				heavyFlamer.transform.parent = currentModelRightHand.transform;
				heavyFlamer.transform.localPosition = Vector3.zero;
				heavyFlamer.transform.localRotation = Quaternion.identity;
			}
			else
			{
				Debug.Log ("RightHandWeaponNode not found");
			}
		}
		else if (weapon == Weapon.PowerSword)
		{
			// The PowerSword case shows two weapons: the storm bolter goes to the right hand and
			// the power sword to the left, and each hand is checked for null separately.
			stormBolter.SetActive (true);
			heavyFlamer.SetActive (false);
			powerSword.SetActive (true);
			
			if (currentModelRightHand != null)
			{
				stormBolter.transform.parent = currentModelRightHand.transform;
				stormBolter.transform.localPosition = Vector3.zero;
				stormBolter.transform.localRotation = Quaternion.identity;
			}
			else
			{
				Debug.Log ("RightHandWeaponNode not found");
			}
			
			if (currentModelLeftHand != null)
			{
				powerSword.transform.parent = currentModelLeftHand.transform;
				powerSword.transform.localPosition = Vector3.zero;
				powerSword.transform.localRotation = Quaternion.identity;
			}
			else
			{
				Debug.Log ("LeftHandWeaponNode not found");
			}
		}
	}
}
