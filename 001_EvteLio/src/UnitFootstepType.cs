using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One type of footstep, that can be applied to a Space Marine or a Genestealer, for example.
/// </summary>
public class UnitFootstepType {

    /// <summary>
    /// The name of the unit type, links it with the actual unit
    /// </summary>
    public string UnitType;

    /// <summary>
    /// Gets or sets the materials. They are made of a dictionary of list of audioclips.
    /// The enumerable int in the list is links to an activeFoot for example.
    /// </summary>
    /// <value>The materials.</value>
    private Dictionary<string, List<List<AudioClip>>> Materials;

    public UnitFootstepType(string aType) {
        Materials = new Dictionary<string, List<List<AudioClip>>>();
        DefaultMaterial = string.Empty;
        UnitType = aType;
    }

    public string DefaultMaterial { get; private set; }
    public Dictionary<string, List<List<AudioClip>>> GetMaterials() { return Materials; }

    public AudioClip GetSound(string material, ActiveFoot activeFoot) {
        int randomIndex = 0;

        if (Materials.ContainsKey(material)) {
            // Each material needs one inner list per ActiveFoot value, indexed by (int)activeFoot,
            // and each inner list needs at least one clip.
            randomIndex = Random.Range(0, Materials[material][(int)activeFoot].Count);
            return Materials[material][(int)activeFoot][randomIndex];
        }
        // Just use Default Material:
        randomIndex = Random.Range(0, Materials[DefaultMaterial][(int)activeFoot].Count);
        return Materials[DefaultMaterial][(int)activeFoot][randomIndex];
    }

    public void AddMaterial(string id, List<List<AudioClip>> sounds) {
        AddMaterial(id, sounds, false);
    }

    public void AddMaterial(string id, List<List<AudioClip>> sounds, bool isDefaultMaterial) {
        if ( isDefaultMaterial ) {
            // A second default only logs an error and then replaces the first one.
            if (DefaultMaterial != string.Empty) {
                Debug.LogError("UnitFootstep." + UnitType + ": Multiple default materials! " + id + " currently set as default.");
            }
            DefaultMaterial = id;
        }

        // Dictionary.Add throws on a duplicate id, after DefaultMaterial may already have been
        // changed.
        Materials.Add(id, sounds);
    }
}
