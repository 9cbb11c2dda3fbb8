/*
 * Holds a section's material variation; setting a different value replaces the materials on every
 * MeshRenderer below through the material mapping.
 */
using EvteLio.Helpers;
using UnityEngine;

public class SectionVariation : MonoBehaviour
{
	[SerializeField]
	private Variation _variation;
	
	public Variation Variation
	{
		get
		{
			return _variation;
		}
		set
		{
			if (value != _variation)
			{
				_variation = value;
				ReplaceMaterials();
			}
		}
	}
	public void ReplaceMaterials()
	{
		foreach (MeshRenderer r in GetComponentsInChildren<MeshRenderer>())
		{
			MaterialMapping.Instance.ReplaceMaterial(r, Variation);
		}
	}
}
