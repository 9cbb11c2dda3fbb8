using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

/// <summary>
/// Deploy object.
/// </summary>
public class DeployObject : MonoBehaviour {

	private void Start()
	{
	}

	/// <summary>
	/// Updates the icon.
	/// </summary>
	/// <param name="unit">Unit.</param>
	public void UpdateIcon(SHUnit unit)
	{
		// The icon texture is looked up by the unit's Icon name under Resources/DeployIcons; if no
		// such texture exists the cast yields null and the material's main texture is set to null.
		Texture iconMaterial = Resources.Load("DeployIcons/" + unit.GetPlayerUnit().Icon) as Texture;
		renderer.material.SetTexture("_MainTex", iconMaterial);
	}
}
