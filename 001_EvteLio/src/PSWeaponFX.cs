/*
 * Shows a sword's field. Activation turns the lightning and field objects on and sets animator
 * "State" to 1, and deactivation reverses both. A psychic attack plays state 2 for 0.6 seconds,
 * then returns to whichever field state is current.
 */
using System.Collections;
using UnityEngine;

public class PSWeaponFX : MonoBehaviour, ILOSWeaponFX {
	public Animator swordAnimator;

	public GameObject lightningFX;
	public GameObject fieldFX;

	/// <summary>
	/// Read when a psychic attack ends, so a field switched during the attack is honoured.
	/// </summary>
	private bool fieldActive;

	void Awake () {
		DeactivateField ();
	}

	public void ActivateField()
	{
		EnableLightningFX (true);
		EnableFieldFX (true);
		SetSwordAnimatorState (1);
		fieldActive = true;
	}

	public void DeactivateField()
	{
        EnableLightningFX (false);
		EnableFieldFX (false);
		SetSwordAnimatorState (0);
		fieldActive = false;
	}

	public void PlayPsiAttack(float delay)
	{
		StartCoroutine(PlayPsiAttackCoroutine(delay));
	}

	private IEnumerator PlayPsiAttackCoroutine(float delay)
	{
		SetSwordAnimatorState(1);
		yield return new WaitForSeconds(delay);
		SetSwordAnimatorState(2);
		yield return new WaitForSeconds(0.6f);
		SetSwordAnimatorState(fieldActive ? 1 : 0);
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
	
	private void SetSwordAnimatorState(int state)
	{
		if(swordAnimator != null)
			swordAnimator.SetInteger("State", state);
	}
}
