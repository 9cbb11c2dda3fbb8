/*
 * Spawns an impact effect, removed after two seconds, and plays the impact sound at the impact
 * point, or at this object's position when no point is set.
 */
using EvteLio.SpaceHulk.Audio;
using UnityEngine;

/// <summary>
/// The single wolf claw: its energy flash and sound when a blow lands.
/// </summary>
public class WolfClaw1WeaponFX : BaseWeaponFX
{
	[SerializeField]
	private GameObject impactPrefab;
	[SerializeField]
	private AudioClip impactSound;
	[SerializeField]
	private Transform impactPoint;

	/// <summary>
	/// Defaults for the impact sound: pitch varied between 0.9 and 1.1, full volume.
	/// </summary>
	[SerializeField]
	private AudioProperties settings = new AudioProperties
	{
		MinMaxPitch = new Vector2(0.9f, 1.1f),
		Volume = 1.0f
	};

	public void PlayImpact()
	{
		Vector3 position = impactPoint != null ? impactPoint.position : transform.position;
		if (impactPrefab != null)
		{
			GameObject fx = Instantiate(impactPrefab) as GameObject;
			fx.transform.position = position;
			Destroy(fx, 2.0f);
		}
		if (impactSound != null && AudioHandler.Instance != null)
			AudioHandler.Instance.PlayAudio(impactSound, position, false, settings);
	}
}
