/*
 * Runs the firing effects of a multi-barrel weapon. Start spawns one SBWeaponSubVFX at each spawn
 * point, but only when SHModel.Instance exists; if none are spawned, Play and Stop do nothing.
 * Activate fires for fxLength seconds after delayBefore and can end with a jam sound.
 * ActivateOverwatch fires with no end until DeactivateOverwatch or another Activate calls Stop.
 * During firing, PlaySounds repeats random fire clips and LateUpdate turns the weapon toward the
 * target given to SetTarget.
 */
using EvteLio.SpaceHulk.Audio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HBWeaponFX : MonoBehaviour
{
    [SerializeField]
    private SBWeaponSubVFX weaponSubVFXPrefab;

    [SerializeField]
    private List<Transform> weaponSubSpawnPoint;

    private List<SBWeaponSubVFX> weaponSubVFXs = new List<SBWeaponSubVFX>();

    [SerializeField]
    private List<AudioClip> fireSounds;

    [SerializeField]
    private AudioClip jamSfx;

    [SerializeField]
    private AudioClip intoOverwatchSfx;

    [SerializeField]
    private GameObject missFXPrefab;

    [SerializeField]
    private float minDelay = 0.05f;

    [SerializeField]
    private float maxDelay = 0.1f;

    [SerializeField]
    private AudioProperties fireSettings = new AudioProperties
    {
        MinMaxPitch = new Vector2(0.8f, 1.2f),
        Volume = 1.0f
    };

    private GarroTix.NetworkedCombatSystem.AttackTarget target;
    private bool isShooting = false;

    private void Awake()
    {
        fireSettings.AttachAudioToObject = this.gameObject;
    }

    private void Start()
    {
        if (GarroTix.NetworkedCombatSystem.Model.SHModel.Instance != null)
        {
            // Cleared before spawning so the list holds only the effects made here.
            weaponSubVFXs.Clear();

            weaponSubSpawnPoint.ForEach((spawnPoint) =>
            {
                SBWeaponSubVFX spawn = InstantiateHelper.InstantiatePrefab<SBWeaponSubVFX>(weaponSubVFXPrefab, spawnPoint);
                spawn.gameObject.SetActive(true);

                weaponSubVFXs.Add(spawn);
            });
        }
    }

    private void LateUpdate()
    {
        if (isShooting && target != null)
        {
            ViewHelper.TurnWeapon(this.transform, target);
        }
    }

    public void SetTarget(GarroTix.NetworkedCombatSystem.AttackTarget target)
    {
        this.target = target;
    }


    public void ClearTarget()
    {
        target = null;
        this.transform.localRotation = Quaternion.identity;
    }


    public void Activate(float delayBefore, float fxLength, bool jam)
    {
        // Stopping first ends any overwatch loop or earlier burst, so the fire sound loops do not
        // stack.
        Stop();
        StartCoroutine(FXCoroutine(false, delayBefore, fxLength, jam));
    }

    public void StartOverwatchFX()
    {
        AudioHandler.Instance.PlayAudio(intoOverwatchSfx, transform.position, false, fireSettings);
    }

    public void ActivateOverwatch()
    {
        Stop();
        // Overwatch skips the delays: the coroutine only calls Play and finishes, leaving the fire
        // running.
        StartCoroutine(FXCoroutine(true, 0, 0, false));
    }

    public void DeactivateOverwatch()
    {
        Stop();
    }

    public void Hit(GarroTix.NetworkedCombatSystem.SHTileModel tile)
    {
        WeaponSubHelper.ShowHitPopup(tile.Unit);
    }

    public void Miss(GarroTix.NetworkedCombatSystem.SHTileModel tile)
    {
        WeaponSubHelper.ShowMissPopup(tile.Unit);

        // The miss effect is placed at the tile view's object position and removed after 2
        // seconds.
        GameObject missFX = Instantiate(missFXPrefab) as GameObject;

        missFX.transform.position = tile.View.GetObjectPosition();

        Destroy(missFX, 2);
    }

    private IEnumerator FXCoroutine(bool overwatch, float delayBefore, float fxLength, bool jam)
    {
        if (!overwatch)
        {
            yield return new WaitForSeconds(delayBefore);

            Play();

            yield return new WaitForSeconds(fxLength);

            Stop();

            if (jam)
            {
                // The jam sound follows the stop by 0.1 seconds.
                yield return new WaitForSeconds(0.1f);
                PlayJamUnjamSfx(true);
            }
        }
        else
        {
            Play();
        }
    }

    private void Play()
    {
        if (weaponSubVFXs.Count == 0)
            return;

        weaponSubVFXs.ForEach((weaponSubVFX) =>
        {
            weaponSubVFX.StartFire(0);
        });

        StartSounds();
        isShooting = true;
    }

    private void Stop()
    {
        if (weaponSubVFXs.Count == 0)
            return;

        weaponSubVFXs.ForEach((weaponSubVFX) =>
        {
            weaponSubVFX.StopFire();
        });

        StopSounds();
        isShooting = false;
    }

    private void StartSounds()
    {
        // Started by name because StopCoroutine with a string only stops coroutines that were
        // started with that string.
        StartCoroutine("PlaySounds");
    }

    private void StopSounds()
    {
        StopCoroutine("PlaySounds");
    }

    private IEnumerator PlaySounds()
    {
        var settings = fireSettings;
        var sounds = fireSounds;

        // Delays are copied into locals once, so changes to minDelay or maxDelay while the loop
        // runs only apply on the next start.
        var minD = minDelay;
        var maxD = maxDelay;

        while (true)
        {
            if (sounds.Count > 0 && AudioHandler.Instance != null)
            {
                AudioHandler.Instance.PlayAudio(ExtensionMethods.RandomFromList(GarroTix.NetworkedCombatSystem.Combat.Random, sounds), Vector2.zero, false, settings);
            }
            
            // This is UnityEngine.Random, not the Combat.Random used to pick clips. With the
            // defaults the gap is 0.05 to 0.1 seconds, about 10 to 20 shots per second.
            yield return new WaitForSeconds(Random.Range(minD, maxD));
        }
    }

    public void PlayJamUnjamSfx(bool isJam)
    {
        if (AudioHandler.Instance == null)
            return;

        // Only the jam case plays a sound; passing false does nothing.
        if (isJam)
            AudioHandler.Instance.PlayAudio(jamSfx, Vector2.zero, false, fireSettings);
    }

    private void OnDestroy()
    {
        // Destroys the spawned effect components when this component goes away.
        weaponSubVFXs.ForEach((weaponSubVFX) =>
        {
            DestroyImmediate(weaponSubVFX);
        });
    }
}
