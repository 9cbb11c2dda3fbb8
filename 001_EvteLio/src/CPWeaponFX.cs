/*
 * Handles a weapon that fires one projectile at a list of targets and can itself be blown up.
 * Activate runs FXCoroutine: a muzzle glow shows for delayBefore seconds, then Play launches the
 * projectile and muzzle flash and plays the fire sound. After fxLength seconds, Stop ends
 * tracking. While shooting, LateUpdate turns the weapon toward the first target. Explode hides the
 * weapon, shows the explosion made in Start and blocks later Activate calls.
 */
using EvteLio.SpaceHulk.Audio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CPWeaponFX : MonoBehaviour
{
    [SerializeField]
    private GameObject muzzleExplosionPrefab;

    [SerializeField]
    private GameObject muzzleFlashPrefab;

    [SerializeField]
    private GameObject muzzleGlowPrefab;

    [SerializeField]
    private CPWeaponSubVFX projectilePrefab;

    [SerializeField]
    private ParticleSystem explosionPrefab;

    [SerializeField]
    private Transform fireSpawnPoint;

    [SerializeField]
    private Transform explosionSpawnPoint;

    [SerializeField]
    private GameObject weapon;

    [SerializeField]
    private AudioClip fireSound;

    [SerializeField]
    private AudioClip explosionSound;

    [SerializeField]
    private AudioProperties settings = new AudioProperties
    {
        MinMaxPitch = new Vector2(0.8f, 1.2f),
        Volume = 1.0f
    };

    private CPWeaponSubVFX projectile;
    private ParticleSystem explosionFX;
    private GarroTix.NetworkedCombatSystem.AttackTarget target;
    private bool isShooting = false;
    /// <summary>
    /// Set only by Explode and not cleared anywhere here.
    /// </summary>
    private bool exploded = false;

    private void Awake()
    {
        settings.AttachAudioToObject = this.gameObject;
    }

    private void Start()
    {
        // Created once and kept hidden, so Explode only has to enable it.
        explosionFX = InstantiateHelper.InstantiatePrefab<ParticleSystem>(explosionPrefab, explosionSpawnPoint);
        explosionFX.gameObject.SetActive(false);
    }

    private void LateUpdate()
    {
        if (!isShooting)
            return;

        if (target != null)
        {
            ViewHelper.TurnWeapon(this.transform, target);
        }
    }

    public void ClearTarget()
    {
        target = null;
        transform.localRotation = Quaternion.identity;
        projectile = null;
    }

    public void Activate(float delayBefore, float fxLength, List<GarroTix.NetworkedCombatSystem.AttackTarget> volatileTargets)
    {
        // After Explode the weapon is hidden, so new shots are ignored.
        if (exploded)
            return;

        Stop();
        // Requires a non-empty list; only the first target steers the weapon, while the whole list
        // goes to the projectile.
        target = volatileTargets[0];
        StartCoroutine(FXCoroutine(delayBefore, fxLength, volatileTargets));
    }

    public void Explode()
    {
        isShooting = false;
        exploded = true;
        Stop();

        fireSpawnPoint.gameObject.SetActive(false);
        weapon.SetActive(false);
        explosionFX.gameObject.SetActive(true);

        if (AudioHandler.Instance != null)
            AudioHandler.Instance.PlayAudio(explosionSound, weapon.transform.position, false, settings);
    }

    private IEnumerator FXCoroutine(float delayBefore, float fxLength, List<GarroTix.NetworkedCombatSystem.AttackTarget> volatileTargets)
    {
        GameObject muzzleGlow = InstantiateHelper.InstantiatePrefab(muzzleGlowPrefab, fireSpawnPoint);

        yield return new WaitForSeconds(delayBefore);

        Play(volatileTargets);

        // The glow marks the charge-up and is removed as the shot fires.
        DestroyImmediate(muzzleGlow);

        yield return new WaitForSeconds(fxLength);

        Stop();
    }

    private void Play(List<GarroTix.NetworkedCombatSystem.AttackTarget> volatileTargets)
    {
        StartCoroutine(FireProjectile(volatileTargets));
        isShooting = true;        

        if (AudioHandler.Instance != null)
            AudioHandler.Instance.PlayAudio(fireSound, weapon.transform.position, false, settings);
    }

    private void Stop()
    {
        isShooting = false;
        target = null;

        if (projectile != null)
        {
            // Only the reference is dropped; the projectile object keeps running on its own.
            projectile = null;
        }
    }

    private IEnumerator FireProjectile(List<GarroTix.NetworkedCombatSystem.AttackTarget> volatileTargets)
    {
        projectile = InstantiateHelper.InstantiatePrefab<CPWeaponSubVFX>(projectilePrefab, fireSpawnPoint);
        // Unparented so it does not follow the weapon as it turns or is hidden.
        projectile.transform.parent = null;
        GameObject muzzleFlash = InstantiateHelper.InstantiatePrefab(muzzleFlashPrefab, fireSpawnPoint);
        projectile.StartFire(volatileTargets);

        // The muzzle flash stays for 1 second.
        yield return new WaitForSeconds(1);

        DestroyImmediate(muzzleFlash);
    }

    private void OnDestroy()
    {
        // Destroys the ParticleSystem component created in Start.
        DestroyImmediate(explosionFX);
    }
}
