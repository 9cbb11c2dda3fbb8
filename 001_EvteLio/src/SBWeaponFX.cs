/*
 * Runs a weapon's firing presentation. At Start it picks the relic model and spawns a sub VFX
 * whose animator shows the muzzle fire. While firing it loops randomised shot sounds and aims at
 * the target in LateUpdate; it also plays jam, overwatch, hit and miss feedback. Activate runs a
 * timed burst, while ActivateOverwatch starts fire that lasts until DeactivateOverwatch. Both call
 * Stop first, so an earlier fire or sound loop ends. Without an SHModel instance no sub VFX is
 * made, and Play and Stop return early.
 */
using System;
using GarroTix.NetworkedCombatSystem.Model;
using EvteLio.SpaceHulk.Audio;
using System.Collections;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem;
using UnityEngine;

public class SBWeaponFX : MonoBehaviour
{
    /*** Weapon GameObjects ***/
    [SerializeField]
    private GameObject defaultWeapon;
    [SerializeField]
    private GameObject relicWeaponBA;
    [SerializeField]
    private GameObject relicWeaponSW;
    [SerializeField]
    private GameObject relicWeaponUM;
    [SerializeField]
    private GameObject relicWeaponIF;
    [SerializeField]
    private GameObject relicWeaponSA;
    [SerializeField]
    private GameObject relicWeaponDA;

    /*** Prefabs ***/
    [SerializeField]
    private SBWeaponSubVFX weaponSubVFXPrefab;
    
    /*** Spawn points ***/
    [SerializeField]
    private Transform weaponSubSpawnPoint;

    /*** Audio ***/
    [SerializeField]
    private List<AudioClip> fireSounds;
    [SerializeField]
    private List<AudioClip> extendedModeFireSounds;
    [SerializeField]
    private AudioClip jamSfx;
    [SerializeField]
    private AudioClip unjamSfx;
    [SerializeField]
    private AudioClip intoOverwatchSfx;

    /*** Other FX ***/
    [SerializeField]
    private GameObject missFXPrefab;

    /*** Code ***/
    private SBWeaponSubVFX weaponSubVFX;
    private AttackTarget target;

    private bool isShooting = false;

    /// <summary>
    /// Bounds, in seconds, of the random gap between shot sounds; 0.05 to 0.1 gives about 10 to 20
    /// shots per second.
    /// </summary>
    [SerializeField]
    private float minDelay = 0.05f;
    [SerializeField]
    private float maxDelay = 0.1f;

    [SerializeField]
    private float extendedModeMinDelay = 0.05f;
    [SerializeField]
    private float extendedModeMaxDelay = 0.1f;

    [SerializeField]
    private AudioProperties fireSettings = new AudioProperties
    {
        MinMaxPitch = new Vector2(0.8f, 1.2f),
        Volume = 1.0f
    };

    [SerializeField]
    private AudioProperties extendedModeSettings = new AudioProperties
    {
        MinMaxPitch = new Vector2(0.8f, 1.2f),
        Volume = 1.0f
    };

    [SerializeField]
    private AudioProperties jamSettings = new AudioProperties
    {
        MinMaxPitch = new Vector2(0.8f, 1.2f),
        Volume = 1.0f
    };

    [SerializeField]
    private AudioProperties overwatchSettings = new AudioProperties
    {
        MinMaxPitch = new Vector2(0.8f, 1.2f),
        Volume = 1.0f
    };
    
    private void Awake()
    {
        // Every sound from this weapon is set to attach to this object.
        fireSettings.AttachAudioToObject = gameObject;
        extendedModeSettings.AttachAudioToObject = gameObject;
        jamSettings.AttachAudioToObject = gameObject;
        overwatchSettings.AttachAudioToObject = gameObject;
    }

    private void Start()
    {
        WeaponSubHelper.SetRelicWeapon(WeaponKitID.StormBolter.ToString(), defaultWeapon, relicWeaponBA, relicWeaponSW, relicWeaponUM, relicWeaponIF, relicWeaponSA, relicWeaponDA);
        
        if (SHModel.Instance != null)
        {
            // The sub VFX detaches itself from this spawn point in its own Start, then follows it.
            weaponSubVFX = InstantiateHelper.InstantiatePrefab(weaponSubVFXPrefab, weaponSubSpawnPoint);
            weaponSubVFX.gameObject.SetActive(true);
        }
    }

    private void LateUpdate()
    {
        if (isShooting == true)
        {
            if (target != null)
                ViewHelper.TurnWeapon(transform, target);
        }
    }

    public void SetTarget(AttackTarget target)
    {
        this.target = target;
    }
    
    public void ClearTarget()
    {
        target = null;
        // Resets the aim turn applied in LateUpdate.
        transform.localRotation = Quaternion.identity;
    }

    public void Activate(float delayBefore, float fxLength, bool extendedMode, bool jam)
    {
        // Stopping first ends the fire animation and sound loop of any earlier burst.
        Stop();
        StartCoroutine(FXCoroutine(false, delayBefore, fxLength, extendedMode, jam));
    }

    public void StartOverwatchFX()
    {
        AudioHandler.Instance.PlayAudio(intoOverwatchSfx, transform.position, false, overwatchSettings);
    }

    public void ActivateOverwatch()
    {
        Stop();
        // Overwatch fire has no delay or length; it keeps playing until Stop.
        StartCoroutine(FXCoroutine(true, 0f, 0f, false, false));
    }

    public void DeactivateOverwatch()
    {
        Stop();
    }

    public void Hit(SHTileModel tile)
    {
        // Show hit text
        WeaponSubHelper.ShowHitPopup(tile.Unit);
    }

    public void Miss(SHTileModel tile)
    {
        // Show miss text
        WeaponSubHelper.ShowMissPopup(tile.Unit);

        // Spawn miss FX on the tile
        GameObject missFX = Instantiate(missFXPrefab) as GameObject;
        // The miss effect is placed at the tile's object position and removed after 2 seconds.
        missFX.transform.position = tile.View.GetObjectPosition();
        Destroy(missFX, 2);
    }
    
    private IEnumerator FXCoroutine(bool overwatch, float delayBefore, float fxLength, bool extendedMode, bool jam)
    {
        if (overwatch == false)
        {
            yield return new WaitForSeconds(delayBefore);
            Play(extendedMode);
            yield return new WaitForSeconds(fxLength);
            Stop();

            if (jam)
            {
                // The jam sound comes 0.1 seconds after the burst ends.
                yield return new WaitForSeconds(0.1f);
                PlayJamUnjamSfx(true);
            }
        }
        else
        {
            Play(extendedMode);
        }
    }

    private void Play(bool extendedMode)
    {
        if (weaponSubVFX == null)
            return;
        
        // Mode 0 is the only mode SBWeaponSubVFX reacts to.
        weaponSubVFX.StartFire(0);
        StartSounds(extendedMode);
        isShooting = true;
    }

    private void Stop()
    {
        if (weaponSubVFX == null)
            return;
        
        weaponSubVFX.StopFire();
        StopSounds();
        isShooting = false;
    }

    private void StartSounds(bool extendedMode)
    {
        // Started by name because StopCoroutine with a string only stops coroutines started with
        // that same name string.
        StartCoroutine("PlaySounds", extendedMode);
    }

    private void StopSounds()
    {
        StopCoroutine("PlaySounds");
    }
    
    private IEnumerator PlaySounds(bool extendedMode)
    {
        var settings = extendedMode ? extendedModeSettings : fireSettings;
        var sounds = extendedMode ? extendedModeFireSounds : fireSounds;
        float minD = extendedMode ? extendedModeMinDelay : minDelay;
        float maxD = extendedMode ? extendedModeMaxDelay : maxDelay;

        while (true)
        {
            // With no clips, the loop still runs and waits but plays nothing.
            if (sounds.Count > 0 && AudioHandler.Instance != null)
                AudioHandler.Instance.PlayAudio(
                    Combat.Random.RandomFromList(sounds),
                    Vector2.zero,
                    false,
                    settings);
            yield return new WaitForSeconds(UnityEngine.Random.Range(minD, maxD));
        }
    }

    public void PlayJamUnjamSfx(bool isJam)
    {
        if (AudioHandler.Instance == null)
            return;

        if (isJam)
            AudioHandler.Instance.PlayAudio(jamSfx, Vector2.zero, false, jamSettings);
        else
            AudioHandler.Instance.PlayAudio(unjamSfx, Vector2.zero, false, jamSettings);
    }

    private void OnDestroy()
    {
        // The sub VFX lives outside this object's hierarchy, so destroying this object does not
        // reach it.
        DestroyImmediate(weaponSubVFX);
    }
}
