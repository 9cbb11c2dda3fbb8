/*
 * Sets a weapon's animator "State" integer to 1 when the field is activated and to 0 when
 * deactivated, starting deactivated in Awake. These calls do not switch the field or lightning
 * objects.
 */
using UnityEngine;

public class PFWeaponFX : MonoBehaviour, ILOSWeaponFX {
	public Animator pfAnimator;

	public GameObject lightningFX;
	public GameObject fieldFX;

	void Awake () {
        DeactivateField();
	}

    public void ActivateField()
    {
        SetAnimatorState(1);
    }

    public void DeactivateField()
    {
        SetAnimatorState(0);
    }
    
    private void EnableFieldFX(bool activate)
	{
		if(fieldFX != null)
			fieldFX.SetActive(activate);
	}
	
	private void EnableLightningFX (bool activate)
	{
		if(lightningFX != null)
			lightningFX.SetActive(activate);
	}
	
	private void SetAnimatorState(int state)
	{
		if(pfAnimator != null)
			pfAnimator.SetInteger("State", state);
	}
}
