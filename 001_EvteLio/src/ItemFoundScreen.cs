/*
 * Runs a reward-chest screen. Show is an iterator, so it only runs when started as a coroutine:
 * after one second it plays an empty or success sound, fills the name, description and icon from
 * the gain, and opens the screen on the button panel. The open button swaps to the item panel, and
 * the close button hides the screen and then raises OnHideEvent.
 */
using System;
using System.Collections;
using EvteLio.SpaceHulk.GUI;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

public class ItemFoundScreen : GUIScreen {

    [SerializeField] private GameObject buttonPanel;
    [SerializeField] private GameObject itemPanel;
    [SerializeField] private UILabel itemNameLabel;
    [SerializeField] private UILabel itemStatsLabel;
    [SerializeField] private UISprite itemSprite;

    protected override void OnAwake()
    {
        base.gameObject.SetActive(false);
    }

    public IEnumerator Show(Gain item)
    {
        yield return new WaitForSeconds(1);
        if (item.GainType == GainType.Empty)
        {
            // Sounds are skipped when no AudioHandler instance exists.
            if (AudioHandler.Instance)
            {
                AudioHandler.Instance.PlayAudio(GUIAudio.Instance.flashRewardChestEmpty);
            }
        }
        else
        {
            if (AudioHandler.Instance)
            {
                AudioHandler.Instance.PlayAudio(GUIAudio.Instance.flashRewardChestSuccess);
            }
        }

        this.itemNameLabel.text = item.GainBuff.Name;
        this.itemStatsLabel.text = item.GainBuff.Desc;
        this.itemSprite.spriteName = item.GainBuff.Icon;
        if (item.GainType == GainType.WeaponBuff)
        {
            var wb = item.AsWeaponBuff();
            // A weapon buff replaces the buff icon with the weapon kit's relic icon for the
            // current chapter.
            this.itemSprite.spriteName = WeaponKitsLoader.Instance.GetWeaponKit(wb.WeaponId).GetRelicIcon(WorldModel.Instance.Chapter);
        }
        buttonPanel.SetActive(true);
        // The item stays hidden until the open button is pressed.
        itemPanel.SetActive(false);

        gameObject.GetComponent<UIPanel>().alpha = 1;
        Show();
    }

    protected override void OnAfterShow()
    {
        IngameGUIManager.Instance.HideIngameHintText();
    }

    public void OnOpenButtonPressed()
    {
        buttonPanel.SetActive(false);
        itemPanel.SetActive(true);

        if (AudioHandler.Instance)
        {
            AudioHandler.Instance.PlayAudio(GUIAudio.Instance.flashRewardChestOpen);
        }
    }

    public Action OnHideEvent;

    public void OnCloseButtonPressed()
    {
        Hide();
        if (OnHideEvent != null)
        {
            OnHideEvent.Invoke();
        }
    }
}
