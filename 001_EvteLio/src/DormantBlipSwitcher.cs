/*
 * Shows either the normal or the dormant blip object, never both, and ignores requests for the
 * state already set.
 */
using UnityEngine;

public class DormantBlipSwitcher : MonoBehaviour
{
	public GameObject normalBlipObject;
	public GameObject dormantBlipObject;

	private bool dormantState;

	private void Awake()
	{
		// Forces the non-dormant state so the objects match the flag.
		InternalSwitchDormantState(false);
	}

	public void SwitchDormantState(bool dormant)
	{
		if (dormantState == dormant)
		{
			return;
		}
		InternalSwitchDormantState(dormant);
	}

	private void InternalSwitchDormantState(bool dormant)
	{
		normalBlipObject.SetActive(!dormant);
		dormantBlipObject.SetActive(dormant);
		dormantState = dormant;
	}
}
