using UnityEngine;

/// <summary>
/// A blood splatter on the shoulder camera's view: the more blood (bloodAmount), the larger and
/// more opaque it shows.
/// </summary>
public class POV_BloodSettings : MonoBehaviour
{
	public int bloodAmount;

	/// <summary>
	/// Scale of the splatter per unit of blood.
	/// </summary>
	public float scalePerBlood = 0.25f;

	private void Update()
	{
		float scale = 1.0f + bloodAmount * scalePerBlood;
		transform.localScale = new Vector3(scale, scale, 1.0f);
	}
}
