using UnityEngine;

/// <summary>
/// Controller for unit VFX that needs to be connected to animation events.
/// </summary>
public class UnitVFXController : MonoBehaviour {

    /// <summary>
    /// Gets or sets the type of the unit.
    /// </summary>
    /// <value>The type of the unit.</value>
    public string UnitType { get; set; }

    /// <summary>
    /// Play combat related VFX
    /// </summary>
    /// <param name="eventName">Event name for the unit and a given situation.</param>
    public void PlayVFX(string eventName) {
        // The expected format is "a@b" or "a@b@bool"; the optional third part says whether the
        // effect is parented to this object.
        string[] split = eventName.Split('@');
        bool parentToTheObject = true;

        if (split.Length == 2) {
            parentToTheObject = true;
        } else if (split.Length == 3) {
            try {
                // An unparsable third part logs an error and keeps parenting on.
                parentToTheObject = bool.Parse(split[2]);
            } catch (System.Exception e) {
                Debug.LogError("Cannot parse parentTheObject value ! The original eventName: " + eventName + "; Inner exception: " + e.Message + " " + e.StackTrace);
            }
        } else {
            Debug.LogError("PlayVFX with wrong parameters " + eventName);
            return;
        }

        // The full eventName is passed on together with its first two parts.
        CombatVFXModule.Instance.PlayVFX(gameObject, eventName, split[0], split[1], parentToTheObject);
    }
}
