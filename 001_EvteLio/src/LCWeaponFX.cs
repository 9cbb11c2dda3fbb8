/*
 * Shows a weapon's field effect and plays delayed impact prefabs at its own field position and at
 * another instance's. Awake starts it deactivated. ActivateField and DeactivateField switch the
 * field object and the animator "State" integer together, to 1 and to 0.
 */
using System.Collections;
using GarroTix.NetworkedCombatSystem;
using UnityEngine;

public class LCWeaponFX : MonoBehaviour, ILOSWeaponFX
{
    public Animator lcAnimator;
    public GameObject fieldFX;
    public GameObject impactPrefab;

    void Awake()
    {
        DeactivateField();
    }

    public void ActivateField()
    {
        EnableFieldFX(true);
        SetAnimatorState(1);
    }

    public void DeactivateField()
    {
        EnableFieldFX(false);
        SetAnimatorState(0);
    }

    private void EnableFieldFX(bool activate)
    {
        if (fieldFX != null)
            fieldFX.SetActive(activate);
    }

    private void SetAnimatorState(int state)
    {
        if (lcAnimator != null)
            lcAnimator.SetInteger("State", state);
    }
    
    public void PlayImpact(int variant, LCWeaponFX second)
    {
        StartCoroutine(PlayImpactCoroutine(variant, second));
    }
    
    /// <summary>
    /// Variants 0 and 1 hit this field after 0.6 s and the other weapon's field 0.367 s later, so
    /// second must be set. Variant 2 hits only this field, after 1 s. Any other variant does
    /// nothing.
    /// </summary>
    private IEnumerator PlayImpactCoroutine(int variant, LCWeaponFX second)
    {
        switch (variant)
        {
            case 0:
            case 1:
            {
                yield return new WaitForSeconds(0.6f);
                var impact = Instantiate(impactPrefab)as GameObject;
                impact.transform.position = fieldFX.transform.position;
                // Each impact removes itself after 4 seconds.
                Destroy(impact, 4.0f);
                yield return new WaitForSeconds(0.367f);
                impact = Instantiate(impactPrefab)as GameObject;
                impact.transform.position = second.fieldFX.transform.position;
                Destroy(impact, 4.0f);
                break;
            }
            case 2:
            {
                yield return new WaitForSeconds(1f);
                var impact = Instantiate(impactPrefab)as GameObject;
                impact.transform.position = fieldFX.transform.position;
                Destroy(impact, 4.0f);
                break;
            }
        }
    }
}
