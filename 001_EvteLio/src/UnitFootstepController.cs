using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

/// <summary>
/// Unit footstep controller that can be connected to animations.
/// </summary>
public class UnitFootstepController : MonoBehaviour {
    /// <summary>
    /// Gets or sets the type of the unit.
    /// </summary>
    /// <value>The type of the unit.</value>
    public string UnitType { get; set; }
    public SHUnit Unit { get; set; }

    // Use this one from animation events
    public void PlayFoot(int isLeft) {
        // Nothing plays while Unit is unset, and hidden GreenSkins units make no footsteps.
        if ( Unit == null || Unit.Faction == UnitFaction.Faction2 && Unit.Visibility == UnitVisibility.Hidden ) return;
        // The animation event passes 0 for the left foot and any other value for the right.
        if ( isLeft == 0 ) {
            FootstepModule.Instance.PlayLeftFootStep(UnitType, "default", transform);
        } else {
            FootstepModule.Instance.PlayRightFootStep(UnitType, "default", transform);
        }
    }
}
