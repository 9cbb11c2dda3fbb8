/*
 * Swaps each material slot of a MeshRenderer between the default and frozen materials of a
 * matching variation definition, after first optionally correcting materials listed as wrong. All
 * matching is by material name. A single component is found lazily in the scene and cached for
 * static access.
 */
using UnityEngine;
using System.Collections.Generic;


public class MaterialMapping : MonoBehaviour {

	public List<MaterialVariationDef> materialVariationDefinitions;
	public List<MaterialAutoReplaceDef> materialFixingDefinitions;
	public bool autoFixWrongMaterials = true;
	
	
	static MaterialMapping _instance = null;
	/// <summary>
	/// Searches the scene only while the cache is null; OnDestroy clears it so a later access
	/// searches again.
	/// </summary>
	public static MaterialMapping Instance {
		get {
			if(_instance == null) {
				_instance = GameObject.FindObjectOfType<MaterialMapping>();
			}
			return _instance;
		}
	}
	
	void OnDestroy() {
		_instance = null;
	}
	
	/// <summary>
	/// Each slot runs the fixing pass first, so the variation lookup below uses the corrected name.
	/// </summary>
	public void ReplaceMaterial(MeshRenderer ren, Variation variation) {
		var materials = ren.sharedMaterials;
		for(int materialIndex = 0 ; materialIndex < materials.Length ; ++materialIndex) {
			
			Material replacementMaterial = null;
			string materialName = materials[materialIndex].name; 
			foreach(var replacementDef in materialFixingDefinitions) {
				if(materialName == replacementDef.wrongMaterial.name) {
					if(autoFixWrongMaterials) {
						Debug.Log("Fixing wrong material: "+materialName+" on " + ren.gameObject.name + ". Replacing by: "+replacementDef.correctMaterial.name, ren.gameObject);
						replacementMaterial = replacementDef.correctMaterial;
						materialName = replacementMaterial.name;
					} else {
						Debug.LogWarning(materialName+" should be replaced by "+replacementDef.correctMaterial.name, ren.gameObject);
					}
					break; // it can only be on one mapping def!
				}
			}
			
			foreach(var variationDef in materialVariationDefinitions) {
				
				if(variation == Variation.Normal) {
					if(materialName == variationDef.defaultMaterial.name) {
						// Already in the requested variation: keep the fixed material if one was
						// chosen, otherwise the slot's own material.
						if(replacementMaterial == null) replacementMaterial = materials[materialIndex];
						break;
					}
					if(materialName == variationDef.frozenMaterial.name) {
						// Example: with Normal requested and a slot named like a definition's
						// frozen material, the slot gets that definition's default material.
						replacementMaterial = variationDef.defaultMaterial;
						break;
					}
				} else if(variation == Variation.Frozen) {
					if(materialName == variationDef.frozenMaterial.name) {
						if(replacementMaterial == null) replacementMaterial = materials[materialIndex];
						break;
					}
					
					if(materialName == variationDef.defaultMaterial.name) {
						replacementMaterial = variationDef.frozenMaterial;
						break;
					}
				} else {
					// Returns before sharedMaterials is assigned, so no slot on this renderer is
					// changed.
					Debug.LogError("Unhandled variation: "+variation.ToString());
					return;
				}
			}
			
			if(replacementMaterial != null) {
				Debug.Log("Replacing material: "+materialName+" on " + ren.gameObject.name + " with: "+replacementMaterial.name);
				materials[materialIndex] = replacementMaterial;
			} else {
				// Without a replacement the slot keeps its current material.
				Debug.LogWarning(materialName+" has no definition for "+variation.ToString()+" variation. Ignoring..", ren.gameObject);					
			}
		}
		ren.sharedMaterials = materials;
	}
}
