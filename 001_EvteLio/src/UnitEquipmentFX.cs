using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The effects of an equipment unit (servo skull, sentry gun, field generator...) that start when
/// it is activated on the board: its effect objects are shown and its sound plays.
/// </summary>
public class UnitEquipmentFX : MonoBehaviour
{
	[SerializeField]
	private List<GameObject> effects = new List<GameObject>();
	[SerializeField]
	private AudioClip activateSound;

	public void Activate()
	{
		foreach (GameObject effect in effects)
		{
			if (effect != null)
				effect.SetActive(true);
		}
		if (activateSound != null && AudioHandler.Instance != null)
			AudioHandler.Instance.PlayAudio(activateSound, transform.position);
	}
}
