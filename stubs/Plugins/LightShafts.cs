// Stands in for the Light Shafts plug-in (volumetric light shafts on lights): the LightShafts component, a holder; nothing is rendered.
using UnityEngine;

public class LightShafts : MonoBehaviour
{
	/// <summary>Re-reads the quality settings the shafts are rendered with; there is no rendering to adjust here.</summary>
	public void UpdateQuality()
	{
	}
}
