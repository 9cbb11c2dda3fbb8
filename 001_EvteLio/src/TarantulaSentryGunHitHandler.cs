/*
 * Shows a sentry gun's remaining Life as a filled bar above it, and plays sound and visual effects
 * as hits wear it down. Init must run before any hit, because it stores the UnitManager that
 * UpdateHitState reads and it builds the bar. Each Hit reads Life again and picks one branch:
 * shrink the bar, play the last-Life skull effect, or play the destroyed effect and remove the
 * bar.
 */
using EvteLio.SpaceHulk.Audio;
using EvteLio.SpaceHulk.GUI;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;
using System.Collections;

public class TarantulaSentryGunHitHandler : MonoBehaviour, UnitHitHandler
{
    public GameObject servo1;
    public GameObject servo2;

    public Transform woundsIndicatorPosition;
    public GameObject skullExplosionVfxPrefab;
    public GameObject shieldExplosionVfxPrefab;

    [SerializeField] private AudioClip deploySfx;
    [SerializeField] private AudioClip skullExplosionSfx;
    [SerializeField] private AudioClip explosionSfx;

    [SerializeField]
    private AudioProperties deploySetting = new AudioProperties { MinMaxPitch = new Vector2(0.8f, 1.2f), Volume = 1.0f };

    [SerializeField]
    private AudioProperties skullSetting = new AudioProperties { MinMaxPitch = new Vector2(0.8f, 1.2f), Volume = 1.0f };

    [SerializeField]
    private AudioProperties explodeSetting = new AudioProperties { MinMaxPitch = new Vector2(0.8f, 1.2f), Volume = 1.0f };

    /// <summary>
    /// Set by Init and read on every UpdateHitState, so Init has to come first.
    /// </summary>
    UnitManager unitManager;
    /// <summary>
    /// Set to null once Life reaches 0; the null check below then skips a second Remove on a
    /// repeated zero-Life update.
    /// </summary>
    GUIFromWorldspace icon;

    public void Init(UnitManager unitManager)
    {
        this.unitManager = unitManager;

        icon = GUIFromWorldspace.InstatiateSelf(woundsIndicatorPosition);

        icon.Sprite = "EnergyIcon";
        icon.sprite.pivot = UIWidget.Pivot.Bottom;
        icon.sprite.type = UIBasicSprite.Type.Filled;
        icon.sprite.fillDirection = UIBasicSprite.FillDirection.Horizontal;
        icon.sprite.fillAmount = 1.0f;
        icon.sprite.width = 50;
        icon.sprite.height = 25;
        // Color takes channels from 0 to 1, so the byte value 176 is divided by 255.
        icon.sprite.color = new Color(0, 176f / 255f, 0);

        // A second sprite on the same GameObject, with matching atlas, pivot and size, gives the
        // bar its empty-state look behind the filled part.
        UISprite emptySprite = icon.sprite.gameObject.AddComponent<UISprite>();
        emptySprite.pivot = UIWidget.Pivot.Bottom;
        emptySprite.atlas = icon.sprite.atlas;
        emptySprite.spriteName = "EnergyEmptyIcon";
        emptySprite.color = new Color(41f / 255f, 71f / 255f, 40f / 255f);
        emptySprite.width = 50;
        emptySprite.height = 25;
    }

    void Awake()
    {
        // The settings are tied to this object in Awake, before any hit can play these clips.
        deploySetting.AttachAudioToObject = gameObject;
        explodeSetting.AttachAudioToObject = gameObject;
        skullSetting.AttachAudioToObject = gameObject;
    }

    public void Hit(SHUnit attacker, SHWeapon weapon, Hashtable arguments)
    {
        UpdateHitState();
    }

    public void UpdateHitState()
    {
        // A Life below 0 matches no branch, so nothing changes.
        var unit = unitManager.Unit;

        // Above one Life the bar is set to the remaining share of TarantulaSentryGunLifes.
        // fillAmount is a 0 to 1 ratio.
        if (unit.Life > 1)
        {
            // The float casts avoid integer division: with Life 3 against a constant of 4 the fill
            // is 0.75, where integer division would give 0.
            icon.sprite.fillAmount = ((float)unit.Life / (float)GameConstants.TarantulaSentryGunLifes);
        }
        else if (unit.Life == 1)
        {
            AudioHandler.Instance.PlayAudio(skullExplosionSfx, Vector3.zero, false, skullSetting);

            // Parenting the effect to the gun makes it follow the gun and be destroyed along with
            // it.
            var skullExplosionVfx = Instantiate(skullExplosionVfxPrefab, transform.position, transform.rotation) as GameObject;
            skullExplosionVfx.transform.parent = transform;

            // This divides the remaining Life, which is 1 here, by the constant, as in the branch
            // above.
            icon.sprite.fillAmount = ((float)unit.Life / (float)GameConstants.TarantulaSentryGunLifes);
        }
        else if (unit.Life == 0)
        {
            AudioHandler.Instance.PlayAudio(explosionSfx, Vector3.zero, false, explodeSetting);

            var shieldExplosionVfx = Instantiate(shieldExplosionVfxPrefab, transform.position, transform.rotation) as GameObject;
            shieldExplosionVfx.transform.parent = transform;

            if (icon != null)
            {
                icon.Remove();
                icon = null;
            }
        }
    }
}
