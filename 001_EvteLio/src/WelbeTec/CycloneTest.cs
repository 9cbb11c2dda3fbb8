/*
 * Three buttons fire the cyclone launcher at the target's position with inspector-set timing, each
 * passing a different pair of single and frag flags, and a fourth button calls Rearm.
 */
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem;
using UnityEngine;

namespace WelbeTec
{
	public class CycloneTest : MonoBehaviour
	{
		[SerializeField]
		private CMLWeaponFX cycloneLauncher;

		[SerializeField]
		private Transform target;

		[SerializeField]
		private float delayBefore = 1.0f;

		[SerializeField]
		private float fxLength = 1.0f;

		[SerializeField]
		private float duration = 0.5f;

		void OnGUI()
		{
			if (GUILayout.Button("Fire Auto"))
			{
				FireMissile(true, true);
			}
			if (GUILayout.Button("Fire Right"))
			{
				FireMissile(false, false);
			}
			if (GUILayout.Button("Fire Left"))
			{
				FireMissile(false, true);
			}
			if (GUILayout.Button("Rearm"))
			{
				cycloneLauncher.Rearm();
			}
		}

		private void FireMissile(bool single, bool frag)
		{
			List<SHTileModel> emptyPath = new List<SHTileModel>();
			// The tracked target is cleared before Activate, which receives the aim point as a
			// position and an empty tile path.
			cycloneLauncher.SetTarget(null);
			cycloneLauncher.Activate(delayBefore, fxLength, target.position, duration, single, frag, emptyPath);
		}
	}
}
