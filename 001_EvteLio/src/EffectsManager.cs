using System.Collections.Generic;
using UnityEngine;
using GarroTix.NetworkedCombatSystem.Model;

/// <summary>
/// The game scene's shared effects: door and psychic sounds, the radar blip, blood pools on the
/// floor, the teleporter flash and the plasma colours the player can choose from.
/// </summary>
public class EffectsManager : MonoBehaviour
{
	public AudioClip psychicLargeIncantationSfx;
	public AudioClip jammedDoorSfx;
	public AudioClip destroyDoorSfx;
	public AudioClip impactDoorSfx;
	public List<AudioClip> openDoorSfx = new List<AudioClip>();
	public List<AudioClip> closeDoorSfx = new List<AudioClip>();
	public AudioClip radarBlipSfx;

	public GameObject floorBloodPrefab;
	public GameObject teleporterPrefab;

	/// <summary>
	/// The plasma colours of the settings (SystemSettings.PlasmaColorIndex picks one).
	/// </summary>
	public Color[] plasmaColorList = new Color[] { new Color(0.3f, 0.6f, 1f), Color.green, Color.red, new Color(1f, 0.5f, 0f) };

	/// <summary>
	/// Seconds a blood pool or teleporter flash stays.
	/// </summary>
	public float floorBloodLifetime = 30.0f;
	public float teleporterLifetime = 3.0f;

	public static EffectsManager Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	protected void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	public void PlayRadarBlipSFX()
	{
		if (radarBlipSfx != null)
			AudioHandler.Instance.PlayAudio(radarBlipSfx);
	}

	/// <summary>
	/// A pool of the unit's blood on the floor at the position, scaled by size.
	/// </summary>
	public void FloorBloodEffect(SHUnit unit, Vector3 position, float size)
	{
		GameObject blood = floorBloodPrefab != null ? Instantiate(floorBloodPrefab) as GameObject : new GameObject("FloorBlood");
		blood.transform.position = new Vector3(position.x, 0, position.z);
		blood.transform.rotation = Quaternion.Euler(0, Random.Range(0f, 360f), 0);
		blood.transform.localScale = Vector3.one * size;
		Destroy(blood, floorBloodLifetime);
	}

	/// <summary>
	/// The flash of a unit arriving by teleporter at the position.
	/// </summary>
	public void ActivateTeleporterFX(Vector3 position)
	{
		GameObject fx = teleporterPrefab != null ? Instantiate(teleporterPrefab) as GameObject : new GameObject("TeleporterFX");
		fx.transform.position = position;
		Destroy(fx, teleporterLifetime);
	}
}
