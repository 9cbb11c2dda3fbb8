/*
 * Turns a shield's field object on and off, with an optional light that follows the same state;
 * both start hidden in Awake. fieldFX must be assigned, but the light may be absent.
 */
using UnityEngine;
 
public class StormShieldFX : MonoBehaviour, ILOSWeaponFX {
	public GameObject fieldFX;

	public GameObject fxLight;

	private void Awake()
	{
		fieldFX.SetActive(false);

		if (fxLight)
		{
			fxLight.SetActive(false);
		}
	}

    public void ActivateField()
	{
		fieldFX.SetActive(true);

		if (fxLight)
		{
			fxLight.SetActive(true);
		}
	}

    public void DeactivateField()
	{
		fieldFX.SetActive(false);

		if (fxLight)
		{
			fxLight.SetActive(false);
		}
	}
}
