/*
 * Controls a force axe Animator through an integer "State": 0 with the field off, 1 with it on, 2
 * during a psi attack. While an attack plays, field toggles only update fieldActive. When the
 * attack ends, the animator is set to 1 or 0 from that flag.
 */
using System.Collections;
using UnityEngine;

public class FAWeaponFX : MonoBehaviour, ILOSWeaponFX
{
    private const string State = "State";

    public Animator forceAxeAnimator;
    public GameObject impactPrefab;
    public Transform impactPosition;

    private bool fieldActive = false;
    private bool attacking = false;

    private void Awake()
    {
        // The axe starts with the field off.
        DeactivateField();
    }

    public void ActivateField()
    {
        if (!attacking)
            forceAxeAnimator.SetInteger(State, 1);
        else
            Debug.LW("ActivateField while attacking");

        fieldActive = true;
    }

    public void DeactivateField()
    {
        if (!attacking)
            forceAxeAnimator.SetInteger(State, 0);
        else
            Debug.LW("DeactivateField while attacking");

        fieldActive = false;
    }

    public void PlayPsiAttack(float delay)
    {
        StartCoroutine(PlayPsiAttackCoroutine(delay));
    }

    private IEnumerator PlayPsiAttackCoroutine(float delay)
    {
        // Marks the attack so that field toggles made during it do not overwrite the attack state.
        attacking = true;
        forceAxeAnimator.SetInteger(State, 1);

        yield return new WaitForSeconds(delay);

        forceAxeAnimator.SetInteger(State, 2);

        yield return new WaitForSeconds(0.6f);

        attacking = false;
        // Example: DeactivateField during the attack leaves State at 2, and here it becomes 0.
        forceAxeAnimator.SetInteger(State, fieldActive ? 1 : 0);
    }

    public void PlayImpact(int variant)
    {
    }
}
