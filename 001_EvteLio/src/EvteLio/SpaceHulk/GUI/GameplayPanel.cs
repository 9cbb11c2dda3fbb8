/*
 * Gameplay options panel that loads SystemSettings into checkboxes and switch bars on enable and
 * writes them back when the ApplyButton is clicked. The genestealer skin is stored as a lowercase
 * key but shown as localized text. TranslateKeyToText maps a key to text when the bar is filled,
 * and TranslateCurrentTextToKey maps the displayed text back to a key when saving. The skin bar's
 * index is snapshotted on enable and restored on disable, so an unapplied skin choice is reverted
 * while an applied one stays. Defaults write eight settings, save, and reload the controls through
 * OnEnable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class GameplayPanel : MonoBehaviour
    {
        [SerializeField]
        private Checkbox battleLogCheckBox;
        [SerializeField]
        private Checkbox objectivesCheckBox;
        [SerializeField]
        private Checkbox timerCheckBox;
        [SerializeField]
        private Checkbox shoulderCameraCheckBox;
        [SerializeField]
        private Checkbox genestealerSkinOverride;
        [SerializeField]
        private SwitchBar genestealerSkinBar;
        [SerializeField]
        private GameObject applyButton;
        [SerializeField]
        private SwitchBar animationSpeed;
        [SerializeField]
        private GameObject shoulderCameraContainer;
        [SerializeField]
        private Checkbox endTurnCheckBox;
        [SerializeField]
        private Checkbox showObjectiveMarkers;
        [SerializeField]
        private SwitchBar plasmaColorBar;
        [SerializeField]
        private UISprite plasmaColorSprite;
        /// <summary>
        /// Indexed by the plasma colour bar's current index, so it needs at least as many entries
        /// as that bar has options. A shorter array throws in OnPlasmaColorChange.
        /// </summary>
        [SerializeField]
        private Color[] plasmaColorList;

        private readonly string genestealerSkinLocalizationPrefix = "MENU_LIST_OPTIONS_GAMEPLAY_GENESTEALERSKIN_";
        private readonly string animationSpeedLocalizationPrefix = "MENU_LIST_OPTIONS_GAMEPLAY_ANIMATIONSPEED_";

        private int oldAC;
        /// <summary>
        /// Skin bar index captured by SaveOld on enable and after an applied skin change; OnDisable
        /// puts the bar back to it.
        /// </summary>
        private int oldGS;

        private Vector3 endTurnStartPosition;

        private void Awake()
        {

        }

        private void SaveOld()
        {
            oldGS = this.genestealerSkinBar.GetCurrentIndex();
        }

        /// <summary>
        /// Each listed key is upper-cased and appended to the prefix, so "kraken" looks up the
        /// KRAKEN entry. Any unlisted key is passed to Debug.LW and yields string.Empty.
        /// </summary>
        private string TranslateKeyToText(string key)
        {
            switch(key) {
            case "spacehulk":
              return Localizer.GetText(this.genestealerSkinLocalizationPrefix + key.ToUpper());
            case "kraken":
              return Localizer.GetText(this.genestealerSkinLocalizationPrefix + key.ToUpper());
            case "behemoth":
              return Localizer.GetText(this.genestealerSkinLocalizationPrefix + key.ToUpper());
            case "leviathan":
              return Localizer.GetText(this.genestealerSkinLocalizationPrefix + key.ToUpper());
            case "typhon":
              return Localizer.GetText(this.genestealerSkinLocalizationPrefix + key.ToUpper());
            case "thamuz":
              return Localizer.GetText(this.genestealerSkinLocalizationPrefix + key.ToUpper());
            case "alastor":
              return Localizer.GetText(this.genestealerSkinLocalizationPrefix + key.ToUpper());
            case "cerastes":
              return Localizer.GetText(this.genestealerSkinLocalizationPrefix + key.ToUpper());
            case "hydrus":
              return Localizer.GetText(this.genestealerSkinLocalizationPrefix + key.ToUpper());
            case "valafar":
              return Localizer.GetText(this.genestealerSkinLocalizationPrefix + key.ToUpper());
            case "":
              return Localizer.GetText(this.genestealerSkinLocalizationPrefix + "SPACEHULK");
            default:
              Debug.LW("Invalid skin text : " + key);
              return string.Empty;
            }
        }

        /// <summary>
        /// Reverses TranslateKeyToText by comparing the bar's displayed text with each localized
        /// skin name in turn. The first match wins, so two skins sharing one translation would both
        /// save as the earlier key. Text that matches none is passed to Debug.LW and yields
        /// string.Empty.
        /// </summary>
        private string TranslateCurrentTextToKey()
        {
          if(this.genestealerSkinBar.GetText() == Localizer.GetText(this.genestealerSkinLocalizationPrefix + "SPACEHULK")) { return "spacehulk"; }
          if(this.genestealerSkinBar.GetText() == Localizer.GetText(this.genestealerSkinLocalizationPrefix + "KRAKEN")) { return "kraken"; }
          if(this.genestealerSkinBar.GetText() == Localizer.GetText(this.genestealerSkinLocalizationPrefix + "BEHEMOTH")) { return "behemoth"; }
          if(this.genestealerSkinBar.GetText() == Localizer.GetText(this.genestealerSkinLocalizationPrefix + "LEVIATHAN")) { return "leviathan"; }
          if(this.genestealerSkinBar.GetText() == Localizer.GetText(this.genestealerSkinLocalizationPrefix + "TYPHON")) { return "typhon"; }
          if(this.genestealerSkinBar.GetText() == Localizer.GetText(this.genestealerSkinLocalizationPrefix + "THAMUZ")) { return "thamuz"; }
          if(this.genestealerSkinBar.GetText() == Localizer.GetText(this.genestealerSkinLocalizationPrefix + "ALASTOR")) { return "alastor"; }
          if(this.genestealerSkinBar.GetText() == Localizer.GetText(this.genestealerSkinLocalizationPrefix + "CERASTES")) { return "cerastes"; }
          if(this.genestealerSkinBar.GetText() == Localizer.GetText(this.genestealerSkinLocalizationPrefix + "HYDRUS")) { return "hydrus"; }
          if(this.genestealerSkinBar.GetText() == Localizer.GetText(this.genestealerSkinLocalizationPrefix + "VALAFAR")) { return "valafar"; }
          
          Debug.LW("Invalid skin text : " + this.genestealerSkinBar.GetText());
          return string.Empty;
        }

        private void OnDisable()
        {
          // Reverts an unapplied skin selection. Only the skin bar is restored here; the other
          // controls are reloaded from SystemSettings on the next enable.
          this.genestealerSkinBar.SetCurrentIndex(oldGS);
        }

        private void OnEnable()
        {
            // This order fixes the bar's indices (spacehulk 0, kraken 1, typhon 2 and so on), and
            // those indices are what oldGS records. It differs from the order used in the two
            // translation methods.
            List<string> skins = new List<string>();
            skins.Add(this.TranslateKeyToText("spacehulk"));
            skins.Add(this.TranslateKeyToText("kraken"));
            skins.Add(this.TranslateKeyToText("typhon"));
            skins.Add(this.TranslateKeyToText("thamuz"));
            skins.Add(this.TranslateKeyToText("behemoth"));
            skins.Add(this.TranslateKeyToText("hydrus"));
            skins.Add(this.TranslateKeyToText("valafar"));
            skins.Add(this.TranslateKeyToText("leviathan"));
            skins.Add(this.TranslateKeyToText("alastor"));
            skins.Add(this.TranslateKeyToText("cerastes"));
            if(skins.Count > 1)
            {
              // The stored skin key is turned into text so the bar selects the matching entry by
              // its displayed name.
              this.genestealerSkinBar.SetOptions(skins.ToArray(), this.TranslateKeyToText(SystemSettings.Instance.GenestealerSkinId));
            }
            else
            {
              this.genestealerSkinBar.SetOptions(skins.ToArray(), 0);
              SystemSettings.Instance.GenestealerSkinId = this.TranslateCurrentTextToKey();
            }
            
            List<string> animationSpeeds = new List<string>();

            animationSpeeds.Add(Localizer.GetText(this.animationSpeedLocalizationPrefix + "NORMAL"));
            animationSpeeds.Add(Localizer.GetText(this.animationSpeedLocalizationPrefix + "FAST"));
            animationSpeeds.Add(Localizer.GetText(this.animationSpeedLocalizationPrefix + "VERYFAST"));

            // Speed index 0 is NORMAL, 1 is FAST and 2 is VERYFAST, the same order
            // AnimationSpeedNotification uses for the shared AnimationSpeedIndex.
            this.animationSpeed.SetOptions(animationSpeeds.ToArray(), SystemSettings.Instance.AnimationSpeedIndex);

            // SaveOld must follow SetOptions so the snapshot holds the index of the stored skin
            // rather than a leftover selection.
            this.SaveOld();
            this.genestealerSkinOverride.Checked = SystemSettings.Instance.OverrideSkinId;
            this.battleLogCheckBox.Checked = SystemSettings.Instance.BattleLog;
            this.shoulderCameraCheckBox.Checked = SystemSettings.Instance.POVCamera;
            this.timerCheckBox.Checked = SystemSettings.Instance.UseTerminatorTurnTime;
            this.objectivesCheckBox.Checked = SystemSettings.Instance.ObjectivesList;
            this.animationSpeed.SetCurrentIndex(SystemSettings.Instance.AnimationSpeedIndex);
            this.endTurnCheckBox.Checked = SystemSettings.Instance.EndTurnConfirmation;
            this.plasmaColorBar.SetCurrentIndex(SystemSettings.Instance.PlasmaColorIndex);
            // Refreshes the colour preview sprite to match the index just loaded.
            this.OnPlasmaColorChange();

            // The objective marker checkbox is optional; both reading and writing it are skipped
            // when it is not assigned.
            if(this.showObjectiveMarkers != null)
            {
                this.showObjectiveMarkers.Checked = SystemSettings.Instance.ShowObjectiveMarkers;
            }
        }

        private void OnButtonClicked(MonoBehaviour sender)
        {
            if(sender.name == "ApplyButton")
            {
              // Each checkbox setting here is written only when it differs from the stored value.
              // Marker visibility, animation speed and plasma colour are written on every apply.
              if(SystemSettings.Instance.OverrideSkinId != this.genestealerSkinOverride.Checked)
              {
                SystemSettings.Instance.OverrideSkinId = this.genestealerSkinOverride.Checked;
              }
              if(SystemSettings.Instance.BattleLog != this.battleLogCheckBox.Checked)
              {
                SystemSettings.Instance.BattleLog = this.battleLogCheckBox.Checked;
              }
              if(SystemSettings.Instance.ObjectivesList != this.objectivesCheckBox.Checked)
              {
                SystemSettings.Instance.ObjectivesList = this.objectivesCheckBox.Checked;
              }
              if(SystemSettings.Instance.POVCamera != this.shoulderCameraCheckBox.Checked)
              {
                SystemSettings.Instance.POVCamera = this.shoulderCameraCheckBox.Checked;
              }
              if(SystemSettings.Instance.UseTerminatorTurnTime != this.timerCheckBox.Checked)
              {
                SystemSettings.Instance.UseTerminatorTurnTime = this.timerCheckBox.Checked;
              }
              if(SystemSettings.Instance.EndTurnConfirmation != this.endTurnCheckBox.Checked)
              {
                SystemSettings.Instance.EndTurnConfirmation = this.endTurnCheckBox.Checked;
              }
              if(this.showObjectiveMarkers != null)
              {
                SystemSettings.Instance.ShowObjectiveMarkers = this.showObjectiveMarkers.Checked;
              }
              // The skin is re-read only when the bar reports a change. Moving oldGS to the
              // applied index stops OnDisable from reverting it, and clearing HasChanged keeps the
              // next apply from rewriting it.
              if(this.genestealerSkinBar.HasChanged)
              {
                SystemSettings.Instance.GenestealerSkinId = this.TranslateCurrentTextToKey();
                this.oldGS = this.genestealerSkinBar.GetCurrentIndex();
                this.genestealerSkinBar.ResetHasChanged();
              }

              SystemSettings.Instance.AnimationSpeedIndex = this.animationSpeed.GetCurrentIndex();
              SystemSettings.Instance.PlasmaColorIndex = this.plasmaColorBar.GetCurrentIndex();
              this.OnPlasmaColorChange();
              
              // Saves on every apply, whether or not anything changed.
              SystemSettings.Instance.SaveOptions();
            }
        }

        /// <summary>
        /// Resets eight settings to their defaults, while the battle log and turn timer keep their
        /// values. It then saves and reruns OnEnable so the controls and the skin snapshot reflect
        /// the defaults.
        /// </summary>
        private void OnDefaultPressed()
        {
          SystemSettings.Instance.OverrideSkinId = SystemSettings.overrideSkinIdDefault;
          SystemSettings.Instance.ObjectivesList = SystemSettings.objectivesListDefault;
          SystemSettings.Instance.POVCamera = SystemSettings.povCameraDefault;
          SystemSettings.Instance.EndTurnConfirmation = SystemSettings.endTurnConfirmationDefault;
          SystemSettings.Instance.ShowObjectiveMarkers = SystemSettings.showObjectiveMarkersDefault;
          SystemSettings.Instance.GenestealerSkinId = SystemSettings.genestealerSkinIdDefault;
          SystemSettings.Instance.AnimationSpeedIndex = SystemSettings.animationSpeedIndexDefault;
          SystemSettings.Instance.PlasmaColorIndex = SystemSettings.plasmaColorIndexDefault;

          SystemSettings.Instance.SaveOptions();
          this.OnEnable();
        }

        /// <summary>
        /// Tints the preview sprite with the colour at the bar's current index; called on enable
        /// and after apply.
        /// </summary>
        private void OnPlasmaColorChange()
        {
          int currentIndex = this.plasmaColorBar.GetCurrentIndex();
          this.plasmaColorSprite.color = this.plasmaColorList[currentIndex];
        }
    }
}
