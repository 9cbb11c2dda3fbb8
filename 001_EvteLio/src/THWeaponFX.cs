using System.Collections.Generic;
using EvteLio.SpaceHulk.Audio;
using UnityEngine;

/// <summary>
/// Thunder hammer: the thunderclap of a blow, one effect and sound per attack variant.
/// </summary>
public class THWeaponFX : BaseWeaponFX
{
	[SerializeField]
	private List<GameObject> impactPrefabs = new List<GameObject>();
	[SerializeField]
	private List<AudioClip> impactSounds = new List<AudioClip>();
	[SerializeField]
	private Transform impactPoint;

	[SerializeField]
	private AudioProperties settings = new AudioProperties
	{
		MinMaxPitch = new Vector2(0.9f, 1.1f),
		Volume = 1.0f
	};

	/// <summary>
	/// The impact of the variant (1-based, as the attack clips are numbered); a variant without
	/// its own effect uses the first.
	/// </summary>
	public void PlayImpact(int variant)
	{
		Vector3 position = impactPoint != null ? impactPoint.position : transform.position;
		GameObject prefab = Pick(impactPrefabs, variant);
		if (prefab != null)
		{
			GameObject fx = Instantiate(prefab) as GameObject;
			fx.transform.position = position;
			Destroy(fx, 2.0f);
		}
		AudioClip sound = Pick(impactSounds, variant);
		if (sound != null && AudioHandler.Instance != null)
			AudioHandler.Instance.PlayAudio(sound, position, false, settings);
	}

	private static T Pick<T>(List<T> list, int variant) where T : class
	{
		if (list.Count == 0)
			return null;
		int index = variant - 1;
		return index >= 0 && index < list.Count ? list[index] : list[0];
	}
}
