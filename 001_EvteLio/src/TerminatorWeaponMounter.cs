/*
 * Attaches one weapon prefab instance to a hand node, replacing the previous one. The weapon
 * chosen in the inspector is mounted on Start, and each panel button changes the selection and
 * mounts again. MountSelectedWeapon destroys the current instance, instantiates the prefab that
 * matches selWeapon, and parents it to handNode with zero local offset and rotation.
 */
using UnityEngine;

public class TerminatorWeaponMounter : MonoBehaviour {

	public GameObject handNode;

	public GameObject bolterWeaponPrefab;
	public GameObject acWeaponPrefab;
	public GameObject flamerWeaponPrefab;
	public GameObject swordWeaponPrefab;
	public GameObject axeWeaponPrefab;
	public GameObject hammerWeaponPrefab;

	/// <summary>
	/// Each value has a matching prefab field and a button in the panel.
	/// </summary>
	public enum SelectedWeapon
	{
		Bolter,
		AssCannon,
		Flamer,
		Sword,
		Axe,
		Hammer
	}

	public SelectedWeapon selWeapon = SelectedWeapon.Bolter;

	/// <summary>
	/// The instance currently mounted on the hand; null before the first mount.
	/// </summary>
	GameObject weapon;

	void Start() {
		MountSelectedWeapon();
	}

	void OnGUI() {
		// A 200-pixel panel anchored near the bottom-right corner of the screen.
		GUILayout.BeginArea(new Rect(Screen.width - 200, Screen.height - 200, 200, 300));
		GUILayout.Label("Terminator Weapons");

		if (GUILayout.Button("Bolter")) {
			selWeapon = SelectedWeapon.Bolter;
			MountSelectedWeapon();
		}
		if (GUILayout.Button("AC")) {
			selWeapon = SelectedWeapon.AssCannon;
			MountSelectedWeapon();
		}
		if (GUILayout.Button("Flamer")) {
			selWeapon = SelectedWeapon.Flamer;
			MountSelectedWeapon();
		}
		if (GUILayout.Button("Sword")) {
			selWeapon = SelectedWeapon.Sword;
			MountSelectedWeapon();
		}
		if (GUILayout.Button("Axe")) {
			selWeapon = SelectedWeapon.Axe;
			MountSelectedWeapon();
		}
		if (GUILayout.Button("Hammer")) {
			selWeapon = SelectedWeapon.Hammer;
			MountSelectedWeapon();
		}

		GUILayout.EndArea();
	}

	void MountSelectedWeapon() {
		// Removes the old instance first, so only one weapon stays on the hand.
		Destroy(weapon);

		if (selWeapon == SelectedWeapon.Bolter) {
			weapon = Instantiate(bolterWeaponPrefab) as GameObject;
		} else if (selWeapon == SelectedWeapon.AssCannon) {
			weapon = Instantiate(acWeaponPrefab) as GameObject;
		} else if (selWeapon == SelectedWeapon.Flamer) {
			weapon = Instantiate(flamerWeaponPrefab) as GameObject;
		} else if (selWeapon == SelectedWeapon.Sword) {
			weapon = Instantiate(swordWeaponPrefab) as GameObject;
		} else if (selWeapon == SelectedWeapon.Axe) {
			weapon = Instantiate(axeWeaponPrefab) as GameObject;
		} else if (selWeapon == SelectedWeapon.Hammer) {
			weapon = Instantiate(hammerWeaponPrefab) as GameObject;
		}

		// Parenting comes before zeroing the local position and rotation, so the weapon snaps to
		// the hand node's pivot and orientation.
		weapon.transform.parent = handNode.transform;

		weapon.transform.localPosition = Vector3.zero;
		weapon.transform.localRotation = Quaternion.identity;
	}
}
