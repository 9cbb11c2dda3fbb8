using UnityEngine;

/// <summary>
/// A lightning bolt effect stretched from a start point over a length, lying flat and turned to a
/// yaw (the living lightning psychic power jumps from unit to unit with one bolt per hop).
/// </summary>
public class LigthningBolt : MonoBehaviour
{
	/// <summary>
	/// The bolt's part that is stretched along its length; the bolt itself when not set.
	/// </summary>
	[SerializeField]
	private Transform stretched;

	/// <summary>
	/// Puts the bolt at the start point, turned to the yaw (degrees), length world units long.
	/// </summary>
	public void Init(Vector3 start, float boltLength, float yaw)
	{
		transform.position = start;
		transform.eulerAngles = new Vector3(90, yaw, 0);
		SetLength(boltLength);
	}

	public void SetLength(float boltLength)
	{
		Transform target = stretched != null ? stretched : transform;
		Vector3 scale = target.localScale;
		target.localScale = new Vector3(scale.x, boltLength, scale.z);
	}
}
