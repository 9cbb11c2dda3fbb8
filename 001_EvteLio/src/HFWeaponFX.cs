/*
 * Drives a heavy flamer: hidden flame objects, a pilot flame toggled by ActivateField and
 * DeactivateField, and a flamethrower Animator spawned in Awake. Activate runs the static
 * FXCoroutine on this object's animator. Because it is static, it takes the animator, audio
 * settings and a destroy flag as arguments, so other callers can reuse the same sequence. The
 * sequence waits 0.5 seconds, sets the flame state, schedules the tile flames, and plays a start
 * sound, then a looping fire sound. After 1.7 more seconds it stops the loop and resets the
 * animator.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem;
using EvteLio.SpaceHulk.Audio;

public class HFWeaponFX : MonoBehaviour, ILOSWeaponFX
{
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

    [SerializeField]
    private Animator vfxFlameThrowerPrefab;

    [SerializeField]
    private Transform vfxFlameThrowerSpawnPoint;

    public GameObject pilotFlameFX;
    public GameObject shortFX;
    public GameObject mediumFX;
    public GameObject longFX;

    [SerializeField]
    private AudioClip reloadSound;

    public enum FlameDistance
    {
        SHORT,
        MEDIUM,
        LONG
    }

    [SerializeField]
    private AudioProperties settings = new AudioProperties
    {
        MinMaxPitch = new Vector2(0.8f, 1.2f),
        Volume = 1.0f
    };

    private Animator vfxFlameThrower;

    private void Awake()
    {
        shortFX.SetActive(false);
        mediumFX.SetActive(false);
        longFX.SetActive(false);
        pilotFlameFX.SetActive(false);

        // The animator is created only when SHModel.Instance exists, and is put straight into
        // state 0.
        if (GarroTix.NetworkedCombatSystem.Model.SHModel.Instance != null)
        {
            vfxFlameThrower = InstantiateHelper.InstantiatePrefab<Animator>(vfxFlameThrowerPrefab, vfxFlameThrowerSpawnPoint);
            StopFlameThrower(vfxFlameThrower);
        }

        settings.AttachAudioToObject = this.gameObject;
    }

    private void Start()
    {
        WeaponSubHelper.SetRelicWeapon(WeaponKitID.HeavyFlamer.ToString(), defaultWeapon, relicWeaponBA, relicWeaponSW, relicWeaponUM, relicWeaponIF, relicWeaponSA, relicWeaponDA);
    }

    public void Activate(FlameDistance distance, List<GarroTix.NetworkedCombatSystem.SHTileModel> flamedTiles)
    {
        // Passes false, so this object's animator is reset but kept after the sequence.
        StartCoroutine(FXCoroutine(distance, flamedTiles, settings, vfxFlameThrower, false));
    }

    public void Reload()
    {
        if (reloadSound == null)
        {
            // Without a clip, a reload only logs an error.
            Debug.LogError("ReloadSound is missing on flamer prefab");
            return;
        }

        AudioHandler.Instance.PlayAudio(reloadSound, Vector2.zero, false, settings);
    }

    public static IEnumerator FXCoroutine(FlameDistance distance, List<GarroTix.NetworkedCombatSystem.SHTileModel> flamedTiles, AudioProperties audioSettings, Animator vfx, bool destroy)
    {
        yield return new WaitForSeconds(0.5f);

        StartFlameThrower(vfx, distance);

        float flameTilesDelay = 0;

        // Longer flames wait longer before the tiles ignite: 0.2, 0.6 or 0.8 seconds.
        switch (distance)
        {
            case FlameDistance.SHORT:
                flameTilesDelay = 0.2f;
                break;
            case FlameDistance.MEDIUM:
                flameTilesDelay = 0.6f;
                break;
            case FlameDistance.LONG:
                flameTilesDelay = 0.8f;
                break;
        }

        // Started on GameManager, so the tile flame coroutine belongs to that object rather than
        // this component.
        GameManager.Instance.StartCoroutine(FlamedTilesProcessor.TurnOnFlames(flameTilesDelay, flamedTiles, 0.1f));

        AudioHandler.Instance.PlayAudio(ViewManager.Instance.startFireSound, Vector3.zero, false, audioSettings);

        yield return new WaitForSeconds(0.2f);

        AudioHandler.Instance.PlayAudio(ViewManager.Instance.fireLoopSound, Vector3.zero, true, audioSettings);

        yield return new WaitForSeconds(1.5f);

        // Stops the loop using the same settings' attached object as the play call above.
        AudioHandler.Instance.Stop(ViewManager.Instance.fireLoopSound, audioSettings.AttachAudioToObject);

        StopFlameThrower(vfx, destroy);
    }

    public static void StopFlameThrower(Animator vfx, bool destroy = false)
    {
        vfx.SetInteger("State", 0);

        if (destroy)
        {
            // Removes the animator's whole GameObject, not just the component.
            Destroy(vfx.gameObject);
        }
    }

    public static void StartFlameThrower(Animator vfx, HFWeaponFX.FlameDistance flameDistance)
    {
        int qualityLevel = QualitySettings.GetQualityLevel();

        // Example: at quality level 2, LONG (2) gives State 3; at level 1, MEDIUM (1) gives State
        // 5. SHORT at high quality is 1, which leaves State 0 for StopFlameThrower's off state.
        int state = qualityLevel > 1 ? 1 : 4; // for medium/low graphics we have only one flame distance

        vfx.SetInteger("State", (int)flameDistance + state);
    }

    public void ActivateField()
    {
        pilotFlameFX.SetActive(true);
    }

    public void DeactivateField()
    {
        pilotFlameFX.SetActive(false);
    }
}
