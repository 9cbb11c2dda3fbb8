/*
 * Edits display options: resolution and fullscreen through ResolutionManager, plus quality, vsync,
 * VFX, volumetric lights and overwatch cones kept in SystemSettings. OnEnable fills the bars and
 * checkboxes from current settings, snapshots them and rebuilds the resolution list. Apply
 * requests the chosen resolution, stores only the options that differ and saves. When an in-game
 * GUI exists, it also refreshes the scene objects tied to the changed options. OnDisable puts the
 * bars and the three stored flags back to the snapshot, dropping unapplied choices.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class VideoPanel: MonoBehaviour
    {
        [SerializeField]
        private Checkbox disableVolLightCheckBox;
        [SerializeField]
        private Checkbox disableOverwatchConesCheckBox;
        [SerializeField]
        private Checkbox fullScreenCheckBox;
        [SerializeField]
        private Checkbox vfxCheckBox;
        [SerializeField]
        private SwitchBar qualityBar;
        [SerializeField]
        private SwitchBar vsyncBar;
        [SerializeField]
        private SwitchBar resolutionBar;
        [SerializeField]
        private GameObject applyButton;

        /// <summary>
        /// Snapshot taken in OnEnable and moved forward on Apply; OnDisable restores from it.
        /// </summary>
        private int oldQuality;
        private int oldVSync;
        private int oldAntiAliasing;
        private bool oldShowVFX;
        private bool oldDisableVolLights;
        private bool oldDisableOverwatchCones;

        private readonly string qualitySettingsLocalizationPrefix = "MENU_LIST_OPTIONS_VIDEO_QUALITY_";

        private void Awake()
        {
        }
        
        private void OnEnable()
        {
            // Fixed labels 0, 1 and 2, so the bar index equals the stored VSyncSetting value.
            string[] setting = new string[3];
            setting[0] = "0";
            setting[1] = "1";
            setting[2] = "2";
            vsyncBar.SetOptions(setting, SystemSettings.Instance.VSyncSetting);

            vfxCheckBox.Checked = SystemSettings.Instance.ShowVFX;
            disableVolLightCheckBox.Checked = SystemSettings.Instance.DisableVolLight;
            disableOverwatchConesCheckBox.Checked = SystemSettings.Instance.DisableOverwatchCones;

            List<string> list = new List<string>();

            // One option per quality level, in QualitySettings order, so the bar index is the
            // stored QualitySetting. For example, a level named Good looks up
            // MENU_LIST_OPTIONS_VIDEO_QUALITY_GOOD.
            foreach (var qualityName in QualitySettings.names)
            {
                list.Add(Localizer.GetText(qualitySettingsLocalizationPrefix + qualityName.ToUpper()));
            }

            qualityBar.SetOptions(list.ToArray(), SystemSettings.Instance.QualitySetting);

            // SaveOld reads bar indexes, so it must run after SetOptions.
            SaveOld();
            UpdateResolutionList();
        }

        private void OnDisable()
        {
            qualityBar.SetCurrentIndex(oldQuality);
            vsyncBar.SetCurrentIndex(oldVSync);
            SystemSettings.Instance.ShowVFX = oldShowVFX;
            SystemSettings.Instance.DisableVolLight = oldDisableVolLights;
            SystemSettings.Instance.DisableOverwatchCones = oldDisableOverwatchCones;
        }

        private void UpdateResolutionList()
        {
            // Preselects the entry ResolutionManager reports as current. If none matches, index 0
            // is used; if several match, the last one is used.
            if (!Application.isEditor)
            {
               List<Resolution> list = ResolutionManager.Instance.GetPossibleResolutins();
               List<string> options = new List<string>();
                
                int c=0;
                for (int i=0; i < list.Count; i++)
                {
                    Resolution res = list[i];
                    if (ResolutionManager.Instance.IsCurrent(res))
                    {
                        c = i;
                    }

                    options.Add(res.width.ToString() + "x" + res.height.ToString());
                }
                resolutionBar.SetOptions(options.ToArray(), c);
            }
            else
            {
                // In the editor only the first entry of Screen.resolutions is offered.
                Resolution[] resolutions = Screen.resolutions;
                string[] set = new string[1];
                set[0] = resolutions[0].width.ToString() + "x" + resolutions[0].height.ToString();
                resolutionBar.SetOptions(set, 0);
            }

            fullScreenCheckBox.Checked = ResolutionManager.Instance.IsFullScreen();
        }

        private void SaveOld()
        {
            oldQuality = qualityBar.GetCurrentIndex();
            oldVSync = vsyncBar.GetCurrentIndex();
            oldShowVFX = SystemSettings.Instance.ShowVFX;
            oldDisableVolLights = SystemSettings.Instance.DisableVolLight;
            oldDisableOverwatchCones = SystemSettings.Instance.DisableOverwatchCones;
        }

        /// <summary>
        /// Completion callback passed to UpdateResolution. It hides the notice Apply showed and
        /// rebuilds the list only when changed is true.
        /// </summary>
        private void ResolutionCallback(bool changed)
        {
            NetworkNotification.HideCurrent();

            if (changed)            
            {
                UpdateResolutionList();                
            }          
        }

        private void OnButtonClicked(MonoBehaviour sender)
        {

            if (sender.name == "ApplyButton")
            {
                // Parses the bar text back into width and height, e.g. "1920x1080" gives 1920 and
                // 1080. The request is sent on every Apply, changed or not.
                string[] indexes = resolutionBar.GetText().Split('x');
                int resChanged = Convert.ToInt32(indexes[0]);
                int maxChanged = Convert.ToInt32(indexes[1]);

                // Computed before any setting is written, so they record whether the checkboxes
                // differed when Apply was pressed.
                bool vShadows = SystemSettings.Instance.DisableVolLight != disableVolLightCheckBox.Checked;
                bool losIndicator = SystemSettings.Instance.DisableOverwatchCones != disableOverwatchConesCheckBox.Checked;

                // A quality change refreshes both light shafts and LOS indicators; the volumetric
                // light flag refreshes only shafts, and the overwatch cone flag only indicators.
                bool refreshChildCamera = false;
                bool refreshLosIndicator = false;

                NetworkNotification.Show(Localizer.GetText("MENU_TEXT_OPTIONS_VIDEO_CHANGINGRESOLUTION"), false, null);
                ResolutionManager.Instance.UpdateResolution(resChanged, maxChanged, fullScreenCheckBox.Checked, ResolutionCallback);

                if (qualityBar.HasChanged)
                {
                   SystemSettings.Instance.QualitySetting = qualityBar.GetCurrentIndex();                                    
                   oldQuality = qualityBar.GetCurrentIndex();
                   qualityBar.ResetHasChanged();

                   refreshChildCamera = true;
                    refreshLosIndicator = true;

                    // Tiles and DOF cameras update at once whenever their owners exist,
                    // independent of the IngameGUIManager check below.
                    if (GameManager.Instance != null)
                   {
                       GameManager.Instance.UpdateTilesQualitySetting();
                   }

                   if (MainMenuController.Instance != null)
                   {
                       MainMenuController.Instance.UpdateDOFCameras();
                   }
                }
                   
                if (vsyncBar.HasChanged)
                {
                    SystemSettings.Instance.VSyncSetting = vsyncBar.GetCurrentIndex();
                    oldVSync = vsyncBar.GetCurrentIndex();
                    vsyncBar.ResetHasChanged();
                }

                if (SystemSettings.Instance.ShowVFX != vfxCheckBox.Checked)
                {
                    SystemSettings.Instance.ShowVFX = vfxCheckBox.Checked;
                    oldShowVFX = vfxCheckBox.Checked;
                }

                if (vShadows)
                {
                    SystemSettings.Instance.DisableVolLight = disableVolLightCheckBox.Checked;
                    oldDisableVolLights = disableVolLightCheckBox.Checked;
                    refreshChildCamera = true;
                }

                if (losIndicator)
                {
                    SystemSettings.Instance.DisableOverwatchCones = disableOverwatchConesCheckBox.Checked;
                    oldDisableOverwatchCones = disableOverwatchConesCheckBox.Checked;
                    refreshLosIndicator = true;
                }
                
                SystemSettings.Instance.SaveOptions();

                // Scene searches run only when an in-game GUI exists, after all settings are
                // written and saved.
                if (IngameGUIManager.Instance != null)
                {
                    if (refreshChildCamera)
                    {
                        var shaftObjects = FindObjectsOfType<LightShafts>();
                        foreach (var so in shaftObjects)
                        {
                            so.UpdateQuality();
                        }
                    }

                    if (refreshLosIndicator)
                    {
                        var overwatchObjects = FindObjectsOfType<LosIndicator>();
                        foreach (var so in overwatchObjects)
                        {
                            so.UpdateQuality();
                        }
                    }

                }

            }

        }

        /// <summary>
        /// Writes and saves the defaults, then reruns OnEnable, which reloads the controls and
        /// snapshots them, so the defaults persist without Apply.
        /// </summary>
        private void OnDefaultPressed()
        {
            SystemSettings.Instance.Fullscreen = SystemSettings.fullscreenDefault;
            SystemSettings.Instance.VSyncSetting = SystemSettings.vsyncSettingDefault;
            SystemSettings.Instance.QualitySetting = SystemSettings.qualitySettingDefault;
            SystemSettings.Instance.ShowVFX = SystemSettings.showVFXDefault;
            SystemSettings.Instance.DisableVolLight = SystemSettings.disableVolLightDefault;
            SystemSettings.Instance.DisableOverwatchCones = SystemSettings.disableOverwatchConesDefault;
            SystemSettings.Instance.SaveOptions();
            OnEnable();
        }
        
   }
}
