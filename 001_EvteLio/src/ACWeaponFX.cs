using System.Collections;
using System.Collections.Generic;
using EvteLio.SpaceHulk.Audio;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

/// <summary>
/// Assault cannon: the barrels spin up before it fires and down after, bursts of tracer fire with
/// their sounds, overheating glow, reload, and the malfunction that blows it up (after Explode it
/// refuses to fire).
/// </summary>
public class ACWeaponFX : BaseWeaponFX, IWeaponVisualState
{
	/*** Prefabs ***/
	[SerializeField]
	private ACWeaponSubVFX weaponSubVFXPrefab;
	[SerializeField]
	private GameObject missFXPrefab;
	[SerializeField]
	private GameObject explosionPrefab;

	/*** Spawn points and parts ***/
	[SerializeField]
	private Transform weaponSubSpawnPoint;
	[SerializeField]
	private Transform barrel;
	[SerializeField]
	private GameObject weapon;
	[SerializeField]
	private Renderer overheatRenderer;

	/*** Audio ***/
	[SerializeField]
	private List<AudioClip> fireSounds = new List<AudioClip>();
	[SerializeField]
	private AudioClip spinUpSound;
	[SerializeField]
	private AudioClip spinDownSound;
	[SerializeField]
	private AudioClip reloadSound;
	[SerializeField]
	private AudioClip explosionSound;
	[SerializeField]
	private AudioClip intoOverwatchSfx;

	[SerializeField]
	private float minDelay = 0.04f;
	[SerializeField]
	private float maxDelay = 0.08f;

	/// <summary>
	/// Barrel turns per second at full spin, and seconds to spin up or down.
	/// </summary>
	[SerializeField]
	private float spinSpeed = 5.0f;
	[SerializeField]
	private float spinUpTime = 0.5f;

	[SerializeField]
	private AudioProperties settings = new AudioProperties
	{
		MinMaxPitch = new Vector2(0.8f, 1.2f),
		Volume = 1.0f
	};

	private ACWeaponSubVFX weaponSubVFX;
	private bool isShooting;
	private bool exploded;
	private float spin;
	private bool spinningFire;
	private bool spinningIdle;

	private void Awake()
	{
		settings.AttachAudioToObject = gameObject;
	}

	private void Start()
	{
		if (SHModel.Instance != null && weaponSubVFXPrefab != null)
		{
			weaponSubVFX = InstantiateHelper.InstantiatePrefab(weaponSubVFXPrefab, weaponSubSpawnPoint != null ? weaponSubSpawnPoint : transform);
			weaponSubVFX.gameObject.SetActive(true);
		}
	}

	private void Update()
	{
		float wanted = (spinningFire || spinningIdle) ? 1f : 0f;
		spin = Mathf.MoveTowards(spin, wanted, Time.deltaTime / Mathf.Max(spinUpTime, 0.01f));
		if (barrel != null && spin > 0f)
			barrel.Rotate(0, 0, spin * spinSpeed * 360f * Time.deltaTime, Space.Self);
	}

	private void LateUpdate()
	{
		if (isShooting)
			AimAtTarget();
	}

	private void OnDestroy()
	{
		if (weaponSubVFX != null)
			DestroyImmediate(weaponSubVFX.gameObject);
	}

	/// <summary>
	/// One burst: the barrels spin up, fire starts after targetDodge seconds and lasts
	/// shotDuration seconds, then the barrels spin down.
	/// </summary>
	public void Activate(float targetDodge, float shotDuration)
	{
		if (exploded)
		{
			Debug.LogError("Called Activate on the AssaultCannon when it's already exploded");
			return;
		}
		Stop();
		StartCoroutine(FXCoroutine(targetDodge, shotDuration));
	}

	private IEnumerator FXCoroutine(float delayBefore, float shotDuration)
	{
		yield return StartCoroutine(StartSpinning(true));
		yield return new WaitForSeconds(Mathf.Max(0f, delayBefore - spinUpTime));
		Play();
		yield return new WaitForSeconds(shotDuration);
		Stop();
		StopSpinning(true);
	}

	public void StartOverwatchFX()
	{
		if (intoOverwatchSfx != null)
			AudioHandler.Instance.PlayAudio(intoOverwatchSfx, transform.position, false, settings);
	}

	/// <summary>
	/// Overwatch fire goes on until DeactivateOverwatch.
	/// </summary>
	public void ActivateOverwatch()
	{
		if (exploded)
			return;
		Stop();
		spinningFire = true;
		Play();
	}

	public void DeactivateOverwatch()
	{
		Stop();
		StopSpinning(true);
	}

	public void Hit(SHTileModel tile)
	{
		WeaponSubHelper.ShowHitPopup(tile.Unit);
	}

	public void Miss(SHTileModel tile)
	{
		WeaponSubHelper.ShowMissPopup(tile.Unit);
		if (missFXPrefab != null && tile.View != null)
		{
			GameObject missFX = Instantiate(missFXPrefab) as GameObject;
			missFX.transform.position = tile.View.GetObjectPosition();
			Destroy(missFX, 2);
		}
	}

	public void Reload()
	{
		if (reloadSound != null)
			AudioHandler.Instance.PlayAudio(reloadSound, transform.position, false, settings);
		Invoke("OverheatOff", 0.0f);
	}

	/// <summary>
	/// The malfunction: the cannon blows up and is hidden; the explosion stays 4 s.
	/// </summary>
	public void Explode()
	{
		Stop();
		spinningFire = false;
		spinningIdle = false;
		exploded = true;
		if (explosionPrefab != null)
		{
			GameObject explosion = Instantiate(explosionPrefab) as GameObject;
			explosion.transform.position = transform.position;
			Destroy(explosion, 4.0f);
		}
		if (explosionSound != null)
			AudioHandler.Instance.PlayAudio(explosionSound, transform.position, false, settings);
		if (weapon != null)
			weapon.SetActive(false);
	}

	/// <summary>
	/// Spins the barrels up (firing or the idle spin of overwatch) and waits until they are at
	/// full speed.
	/// </summary>
	public IEnumerator StartSpinning(bool isFiring)
	{
		if (exploded)
			yield break;
		if (isFiring)
			spinningFire = true;
		else
			spinningIdle = true;
		if (spinUpSound != null)
			AudioHandler.Instance.PlayAudio(spinUpSound, transform.position, false, settings);
		while (spin < 1f)
			yield return null;
	}

	public void StopSpinning(bool isFiring)
	{
		bool wasSpinning = spinningFire || spinningIdle;
		if (isFiring)
			spinningFire = false;
		else
			spinningIdle = false;
		if (wasSpinning && !spinningFire && !spinningIdle && spinDownSound != null)
			AudioHandler.Instance.PlayAudio(spinDownSound, transform.position, false, settings);
	}

	/// <summary>
	/// On overwatch the barrels keep turning slowly; off it they stop.
	/// </summary>
	public void UpdateSpinningState(bool isFiring)
	{
		if (isFiring)
			StartCoroutine(StartSpinning(false));
		else
			StopSpinning(false);
	}

	public void UpdateState(SHUnit unit, SHWeapon weapon)
	{
		if (exploded)
			return;
		if (weapon.Overheated)
			OverheatOn();
		else
			OverheatOff();
		UpdateSpinningState(unit.OverwatchMode);
	}

	private void Play()
	{
		isShooting = true;
		if (weaponSubVFX != null)
			weaponSubVFX.StartFire();
		StartCoroutine("PlaySounds");
	}

	private void Stop()
	{
		isShooting = false;
		if (weaponSubVFX != null)
			weaponSubVFX.StopFire();
		StopCoroutine("PlaySounds");
	}

	private IEnumerator PlaySounds()
	{
		while (true)
		{
			if (fireSounds.Count > 0 && AudioHandler.Instance != null)
				AudioHandler.Instance.PlayAudio(fireSounds[Random.Range(0, fireSounds.Count)], transform.position, false, settings);
			yield return new WaitForSeconds(Random.Range(minDelay, maxDelay));
		}
	}

	private void OverheatOn()
	{
		if (overheatRenderer == null)
			return;
		MaterialPropertyBlock block = new MaterialPropertyBlock();
		block.AddFloat("_EmissionBInt", 1.0f);
		overheatRenderer.SetPropertyBlock(block);
	}

	private void OverheatOff()
	{
		if (overheatRenderer == null)
			return;
		overheatRenderer.SetPropertyBlock(new MaterialPropertyBlock());
	}
}
