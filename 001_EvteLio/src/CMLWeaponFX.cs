/*
 * Drives the visuals and audio of a missile launcher volley. Activate stops any running effect,
 * then starts two coroutines with the same delay. One shows the weaponFX particle systems for
 * fxLength seconds. The other plays a random fire sound and launches a CycloneMissileView from the
 * next loaded missile head. Each launch hides the head it used and advances a counter for that
 * side; Rearm shows all heads again and resets both counters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvteLio.SpaceHulk.Audio;

public class CMLWeaponFX : MonoBehaviour
{
    public enum MissileHolder { Left, Right, Both }

    [SerializeField]
    private CycloneMissileView missilePrefab;

    [SerializeField]
    private GameObject[] rightMissileHeads;

    [SerializeField]
    private GameObject[] leftMissileHeads;

    public GameObject weaponFX;
    public List<AudioClip> fireSounds;
    public GameObject missFXPrefab;

    /// <summary>
    /// Filled in Start from weaponFX's children; stays null when weaponFX is unset, which turns
    /// Play, Stop and StopAndClear into no-ops.
    /// </summary>
    private ParticleSystem[] weaponFXSystem;
    private GarroTix.NetworkedCombatSystem.SHTileModel targetTile;
    private bool isShooting = false;
    /// <summary>
    /// Next unused head on each rack; these only grow until Rearm resets them.
    /// </summary>
    private int leftMissileIndex = 0;
    private int rightMissileIndex = 0;

    [SerializeField]
    private AudioProperties settings = new AudioProperties
    {
        MinMaxPitch = new Vector2(0.8f, 1.2f),
        Volume = 1.0f
    };

    public void SetTarget(GarroTix.NetworkedCombatSystem.SHTileModel targetTile)
    {
        this.targetTile = targetTile;
    }

    public void ClearTarget()
    {
        targetTile = null;
        this.transform.localRotation = Quaternion.identity;
    }

    private void Start()
    {
        // Returning here also leaves settings.AttachAudioToObject unset.
        if (weaponFX == null)
            return;

        weaponFXSystem = weaponFX.GetComponentsInChildren<ParticleSystem>();
        weaponFX.SetActive(false);
        settings.AttachAudioToObject = this.gameObject;
    }

    public void Activate(float delayBefore, float fxLength, Vector3 missileTarget, float duration, bool singleType, bool frag, List<GarroTix.NetworkedCombatSystem.SHTileModel> fragTiles)
    {
        // Example: singleType true fires from both racks; otherwise frag true picks Left and frag
        // false picks Right.
        MissileHolder missileHolder = MissileHolder.Both;

        if (!singleType)
            missileHolder = (frag ? MissileHolder.Left : MissileHolder.Right);

        if (weaponFXSystem != null)
            StopAndClear();

        // Both coroutines wait the same delayBefore, so the launcher effect and the missile launch
        // begin together.
        this.StartCoroutine(FXCoroutine(delayBefore, fxLength));
        this.StartCoroutine(FireMissile(delayBefore, missileTarget, duration, missileHolder, frag, fragTiles));
    }

    public void Rearm()
    {
        for (int i = 0; i < leftMissileHeads.Length; i++)
            leftMissileHeads[i].SetActive(true);

        for (int i = 0; i < rightMissileHeads.Length; i++)
            rightMissileHeads[i].SetActive(true);

        // Reset together with re-showing the heads so the counters match the visible missiles.
        this.leftMissileIndex = 0;
        this.rightMissileIndex = 0;
    }

    private IEnumerator FXCoroutine(float delayBefore, float fxLength)
    {
        yield return new WaitForSeconds(delayBefore);

        Play();

        yield return new WaitForSeconds(fxLength);

        Stop();
    }

    private IEnumerator FireMissile(float delayBefore, Vector3 missileTarget, float duration, MissileHolder missileHolder, bool frag, List<GarroTix.NetworkedCombatSystem.SHTileModel> fragTiles)
    {
        if (missilePrefab == null)
            yield break;

        yield return new WaitForSeconds(delayBefore);

        if (fireSounds.Count > 0)
        {
            AudioHandler.Instance.PlayAudio(ExtensionMethods.RandomFromList(GarroTix.NetworkedCombatSystem.Combat.Random, fireSounds), transform.position, false, settings);
        }

        Transform missileHead = GetNextMissilePosition(missileHolder);

        // Spawned unparented at the head's pose, so the missile flies on its own while the
        // launcher keeps moving.
        GameObject missile = (GameObject)Instantiate(missilePrefab.gameObject);
        missile.transform.parent = null;
        missile.transform.position = missileHead.position;
        missile.transform.rotation = missileHead.rotation;
        missile.transform.localScale = Vector3.one;
        // Half turn about its up axis, then a 0.12-unit shift back along the turned facing, before
        // the rack head is hidden to show it as fired.
        missile.transform.Rotate(missile.transform.up, 180);
        missile.transform.position -= missile.transform.forward * 0.12f;
        missileHead.gameObject.SetActive(false);
        missile.GetComponent<CycloneMissileView>().SetTarget(missileTarget, duration, frag, fragTiles);
    }

    private Transform GetNextMissilePosition(MissileHolder missileHolder)
    {
        // Right or Left takes the next head of that rack; each call uses up one head.
        if (missileHolder == MissileHolder.Right)
            return rightMissileHeads[rightMissileIndex++].transform;

        if (missileHolder == MissileHolder.Left)
            return leftMissileHeads[leftMissileIndex++].transform;

        // Both uses the right rack until its heads run out, then the left. Example: with 2 right
        // heads, calls 1 and 2 take right heads 0 and 1, and call 3 takes left head 0.
        return (rightMissileIndex < rightMissileHeads.Length) ? rightMissileHeads[rightMissileIndex++].transform : leftMissileHeads[leftMissileIndex++].transform;
    }

    private void Play()
    {
        if (weaponFXSystem == null)
            return;

        isShooting = true;
        weaponFX.SetActive(true);
        StartSounds();

        for (int i = 0; i < weaponFXSystem.Length; i++)
            weaponFXSystem[i].Play();
    }

    private void StartSounds()
    {
        StartCoroutine("PlaySounds");
    }

    private void StopSounds()
    {
        StopCoroutine("PlaySounds");
    }

    private void Stop()
    {
        if (weaponFXSystem == null)
            return;

        // Plain Stop lets particles already emitted finish, unlike StopAndClear.
        for (int i = 0; i < weaponFXSystem.Length; i++)
            weaponFXSystem[i].Stop();

        weaponFX.SetActive(false);
        StopSounds();
        isShooting = false;
    }

    private void StopAndClear()
    {
        if (weaponFXSystem == null)
            return;

        for (int i = 0; i < weaponFXSystem.Length; i++)
        {
            weaponFXSystem[i].Stop();
            weaponFXSystem[i].Clear();
        }

        weaponFX.SetActive(false);
        StopSounds();
        isShooting = false;
    }
}
