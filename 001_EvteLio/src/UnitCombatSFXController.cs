using UnityEngine;

/// <summary>
/// Controller for unit combat-related audio that needs to be connected to animation events.
/// </summary>
public class UnitCombatSFXController : MonoBehaviour {

    /// <summary>
    /// Gets or sets the type of the unit.
    /// </summary>
    /// <value>The type of the unit.</value>
    public string UnitType { get; set; }

    /// <summary>
    /// Play combat related audio
    /// </summary>
    /// <param name="eventName">Event name for the unit and a given situation.</param>
    public void PlayCombatSFX(string eventName) {
        // Called from animation events; UnitType must be set before the animation fires, as it is
        // passed on unchanged.
        CombatSFXModule.Instance.PlaySFX(eventName, UnitType, transform);
    }
}
