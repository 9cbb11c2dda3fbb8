/*
 * Shows a single shot. The fire sound starts first, and 0.4 seconds later a projectile spawns at
 * fireSpawnPoint. The weapon then tracks its target in LateUpdate for fxLength seconds, until Stop
 * ends the tracking and halts the sound. Activate calls Stop first, so a new shot drops the
 * previous target.
 */
using EvteLio.SpaceHulk.Audio;
using System.Collections;
using UnityEngine;

public class CMWeaponFX : MonoBehaviour
{
    [SerializeField]
    private GameObject projectilePrefab;

    [SerializeField]
    private Transform fireSpawnPoint;

    [SerializeField]
    private AudioClip fireSound;

    [SerializeField]
    private AudioProperties settings = new AudioProperties
    {
        MinMaxPitch = new Vector2(0.8f, 1.2f),
        Volume = 1.0f
    };

    private GarroTix.NetworkedCombatSystem.AttackTarget target;
    private bool isShooting = false;

    private void Awake()
    {
        settings.AttachAudioToObject = this.gameObject;
    }

    private void LateUpdate()
    {
        // isShooting is set only once the projectile exists, so the weapon does not turn during
        // the wind-up.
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
    }

    public void Activate(GarroTix.NetworkedCombatSystem.AttackTarget target, float delayBefore, float fxLength)
    {
        Stop();
        this.target = target;
        StartCoroutine(FXCoroutine(delayBefore, fxLength));
    }


    private IEnumerator FXCoroutine(float delayBefore, float fxLength)
    {
        // The sound leads the shot by 0.4 seconds; example: delayBefore 1.0 plays the sound at 0.6
        // and spawns the projectile at 1.0.
        yield return new WaitForSeconds(delayBefore - 0.4f);

        if (AudioHandler.Instance != null)
            AudioHandler.Instance.PlayAudio(fireSound, fireSpawnPoint.transform.position, false, settings);
            
        yield return new WaitForSeconds(0.4f);

        GameObject projectile = InstantiateHelper.InstantiatePrefab(projectilePrefab, fireSpawnPoint);
        projectile.SetActive(true);
        // The spawned projectile is removed after 10 seconds.
        Destroy(projectile, 10);
        isShooting = true;

        yield return new WaitForSeconds(fxLength);

        Stop();
    }

    private void Stop()
    {
        isShooting = false;
        target = null;
        
        if (AudioHandler.Instance != null)
            AudioHandler.Instance.Stop(this.fireSound, this.settings.AttachAudioToObject);
    }

    private void OnDestroy()
    {
    }
}
