using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

/// <summary>
/// Controller for attacking audio that needs to be connected to animation events.
/// </summary>
public class UnitMeleeAttackSFXController : MonoBehaviour {

    /// <summary>
    /// Gets or sets the type of the unit.
    /// </summary>
    /// <value>The type of the unit.</value>
    public string UnitType { get; set; }

    public SHUnit Unit { get; set; }

    /// <summary>
    /// Plays an attack based on animation event, animation name, animation target name
    /// </summary>
    /// <param name="attackType">Type of the attack.</param>
    public void PlayMeleeAttackSFX(string attackType) {
        //Get melee weapon for target name
        SHWeapon weapon = Unit.GetCloseWeapon();
        // Unit must be set and hold a close weapon; weapon ids with no entry in the XML table play
        // nothing.
        WeaponAttackSFXModule.Instance.PlaySFX(weapon.Id, attackType, transform);
    }
}
