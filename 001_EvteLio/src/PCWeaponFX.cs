/*
 * Drives a plasma weapon's firing sequence: a charge-up glow, a muzzle flash, a projectile flying
 * to the target tile, and explosions on the target and any flamed tiles. It also shows an overheat
 * glow and a one-time destruction effect. Activate starts PlasmaCoroutine, which starts the glow
 * that Update advances each frame. While the projectile flies, LateUpdate turns the weapon toward
 * the target. Once Explode has run, Activate and UpdateState do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using EvteLio.SpaceHulk.Audio;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

public class PCWeaponFX : BaseWeaponFX, IWeaponVisualState
{
    /*** Prefabs ***/
    [SerializeField]
    private GameObject muzzleExplosionPrefab;

    [SerializeField]
    private GameObject muzzleFlashPrefab;

    [SerializeField]
    private GameObject muzzleGlowPrefab;

    [SerializeField]
    private GameObject projectilePrefab;

    [SerializeField]
    private ParticleSystem explosionPrefab;

    /*** Spawn point ***/
    [SerializeField]
    private Transform fireSpawnPoint;

    [SerializeField]
    private Transform explosionSpawnPoint;

    [SerializeField]
    private GameObject weapon;

    /*** Audio ***/
    [SerializeField]
    private AudioClip fireSound;

    [SerializeField]
    private AudioClip impactChargedSound;

    [SerializeField]
    private AudioClip impactSingleSound;

    [SerializeField]
    private AudioClip explosionSound;

    /*** Other ***/
    [SerializeField]
    private Renderer overheatRenderer;

    /// <summary>
    /// Created once in Start under explosionSpawnPoint and kept inactive until Explode shows it.
    /// </summary>
    private ParticleSystem explosionFX;
    private Transform projectile;
    private AttackTarget target;

    /// <summary>
    /// True from the muzzle flash until the projectile lands, which is also when LateUpdate aims
    /// the weapon.
    /// </summary>
    private bool isShooting;
    private bool exploded;

    private bool poweringUp;
    /// <summary>
    /// Charge-up progress from 0 to 1; powerUpMax is the emission reached at 1.
    /// </summary>
    private float powerUpValue;
    private float powerUpSpeed;
    private float powerUpMax;

    [SerializeField]
    private AudioProperties settings = new AudioProperties()
                                           {
                                               MinMaxPitch = new Vector2(0.8f, 1.2f),
                                               Volume = 1.0f
                                           };

    /// <summary>
    /// Seconds from the fire sound to the muzzle flash; the charge-up glow runs for this plus
    /// additionalDelayPowerup.
    /// </summary>
    private readonly float delayBeforeMuzzleFlash = 1.6f;
    /// <summary>
    /// Projectile progress per second, so the flight takes about a third of a second.
    /// </summary>
    private readonly float plasmaBeamSpeed = 3.0f;
    private readonly float additionalDelayPowerup = 0.3f;
    private readonly float minBuildUp = 0.3f;
    private readonly float maxBuildUpNormalFire = 0.8f;
    private readonly float maxBuildUpSuperFire = 1.0f;
    private readonly float secondaryExplosionMinDelay = 0.1f;
    private readonly float secondaryExplosionMaxDelay = 0.2f;
    private readonly float muzzleFlashDestroyDelay = 1.0f;
    private readonly float explosionDestroyDelay = 2.0f;
    private readonly float projectileDestroyDelay = 0.2f;

    private void Start()
    {
        explosionFX = InstantiateHelper.InstantiatePrefab(explosionPrefab, explosionSpawnPoint);
        explosionFX.gameObject.SetActive(false);
    }

    private void LateUpdate()
    {
        if (isShooting)
        {
            if (target != null)
                ViewHelper.TurnWeapon(transform, target);
        }
    }

    private void Update()
    {
        ProcessPoweringUp();
    }

    private void OnDestroy()
    {
        if (explosionFX != null)
            DestroyImmediate(explosionFX);
    }

    public void Activate(AttackEvent attackEvent)
    {
        if (isShooting)
        {
            Debug.LogError("Called Activate on the PlasmaCannon while it's still shooting");
            return;
        }

        if (exploded)
        {
            Debug.LogError("Called Activate on the PlasmaCannon when it's already exploded");
            return;
        }
        
        StartCoroutine(PlasmaCoroutine(attackEvent));
    }
    
    public void Explode()
    {
        isShooting = false;
        exploded = true;
        fireSpawnPoint.gameObject.SetActive(false);
        explosionFX.gameObject.SetActive(true);
        Destroy(explosionFX, 4.0f);
        // Detached so the explosion stays visible after the weapon object is hidden below.
        explosionFX.transform.parent = null;
        weapon.SetActive(false);

        AudioHandler.Instance.PlayAudio(
            explosionSound,
            weapon.transform.position,
            false,
            settings);
    }

    public void UpdateState(SHUnit unit, SHWeapon weapon)
    {
        // After Explode the overheat glow is left as it was.
        if (exploded) return;
        
        if (weapon.Overheated)
        {
            OverheatOn();
        }
        else
        {
            OverheatOff();
        }
    }

    private IEnumerator PlasmaCoroutine(AttackEvent attackEvent)
    {
        AudioHandler.Instance.PlayAudio(
            fireSound,
            weapon.transform.position,
            false,
            settings);
        
        // A negative ExtendedMode is a normal shot, which charges to 0.8 emission and plays the
        // single impact sound. Any other value charges to 1.0 and plays the charged impact.
        bool normalMode = attackEvent.ExtendedMode < 0;
        StartPoweringUp(normalMode ? maxBuildUpNormalFire : maxBuildUpSuperFire);
        
        yield return new WaitForSeconds(delayBeforeMuzzleFlash);
        
        var muzzleFlash = InstantiateHelper.InstantiatePrefab(muzzleFlashPrefab, fireSpawnPoint);
        Destroy(muzzleFlash, muzzleFlashDestroyDelay);
        
        projectile = InstantiateHelper.InstantiatePrefab(projectilePrefab, fireSpawnPoint).transform;
        // Detached so the projectile moves in world space, apart from the turning weapon.
        projectile.parent = null;
        isShooting = true;
        target = attackEvent.MainTarget;

        var value = 0f;
        Vector3 startPos = fireSpawnPoint.position;
        Vector3 endPos = attackEvent.TargetTile.View.GetObjectPosition();
        // Flattened to the muzzle height so the shot travels level.
        endPos.y = startPos.y;

        while(value < 1f)
        {
            value += Time.deltaTime * plasmaBeamSpeed;
            yield return new WaitForEndOfFrame();
            projectile.position = Vector3.Lerp(startPos, endPos, value);
        }

        projectile.position = endPos;
        isShooting = false;
        // Started on GameManager.Instance, so the explosions do not depend on this component
        // staying enabled or alive.
        GameManager.Instance.StartCoroutine(SpawnPlasmaExplosion(attackEvent.TargetTile, attackEvent.FlamedTiles, endPos));

        if (normalMode)
        {
            AudioHandler.Instance.PlayAudio(
                impactSingleSound,
                weapon.transform.position,
                false,
                settings);
        }
        else
        {
            AudioHandler.Instance.PlayAudio(
                impactChargedSound,
                weapon.transform.position,
                false,
                settings);
        }
        
        Destroy(projectile.gameObject, projectileDestroyDelay);
    }

    private IEnumerator SpawnPlasmaExplosion(SHTileModel targetTile, List<SHTileModel> explosionTiles, Vector3 initialPosition)
    {
        // A null list, as every secondary tile passes, means a random 0.1–0.2 s delay. The primary
        // call with a list fires at once.
        if (explosionTiles == null)
        {
            float delay = UnityEngine.Random.Range(secondaryExplosionMinDelay, secondaryExplosionMaxDelay);
            yield return new WaitForSeconds(delay);
        }
        
        var explosion = InstantiateHelper.InstantiatePrefab(muzzleExplosionPrefab, fireSpawnPoint);
        explosion.transform.parent = null;
        explosion.transform.position = initialPosition;
        Destroy(explosion, explosionDestroyDelay);

        // Each flamed tile other than the target gets its own explosion at its position, kept at
        // the impact height. Those calls pass null, so the chain stops after one level.
        if (explosionTiles != null && explosionTiles.Count > 0)
        {
            foreach (var explosionTile in explosionTiles)
            {
                if (explosionTile == targetTile)
                    continue;

                var pos = explosionTile.View.GetObjectPosition();
                pos.y = initialPosition.y;
                GameManager.Instance.StartCoroutine(SpawnPlasmaExplosion(explosionTile, null, pos));
            }
        }
    }

    private void OverheatOff()
    {
        // An empty block clears the per-renderer override and returns to the material's own
        // values.
        MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
        overheatRenderer.SetPropertyBlock(materialPropertyBlock);
    }

    private void OverheatOn()
    {
        MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
        // Overheat uses a property block, separate from the charge-up glow, which writes
        // "_EmissionInt" on the renderer's material.
        materialPropertyBlock.AddFloat("_EmissionBInt", 1.0f);
        overheatRenderer.SetPropertyBlock(materialPropertyBlock);
    }

    private void StartPoweringUp(float maxValue)
    {
        powerUpMax = maxValue;
        powerUpValue = 0.0f;
        // With delays of 1.6 and 0.3, speed is 1/1.9 ≈ 0.53 per second, so the glow ramps for
        // about 1.9 s and outlasts the muzzle flash by 0.3 s.
        powerUpSpeed = 1.0f / (delayBeforeMuzzleFlash + additionalDelayPowerup);
        poweringUp = true;
    }

    private void ProcessPoweringUp()
    {
        if (!poweringUp) return;
        
        // Emission runs from minBuildUp 0.3 up to powerUpMax; for example, halfway through a
        // normal shot it is 0.3 + 0.5 × 0.5 = 0.55.
        float value = Mathf.Lerp(minBuildUp, powerUpMax, powerUpValue);
        overheatRenderer.material.SetFloat("_EmissionInt", value);
        powerUpValue += Time.deltaTime * powerUpSpeed;
        
        if (powerUpValue >= 1.0f)
        {
            poweringUp = false;
            // At the end of the ramp the emission drops to zero.
            overheatRenderer.material.SetFloat("_EmissionInt", 0.0f);
        }
    }
}
