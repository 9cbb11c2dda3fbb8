/*
 * Options panel wired to the SystemSettings singleton. On enable it fills the quality, animation
 * speed and vsync choice bars and copies the current settings into every control. It then
 * snapshots those values into the old* fields. Sliders and checkboxes write to SystemSettings as
 * soon as they change. Quality and vsync are written only when the panel is disabled and only if
 * their bar changed, together with the animation speed, and the options are then saved.
 * ResetOptions writes the snapshot back into both SystemSettings and the controls.
 */
using EvteLio.SpaceHulk.Multiplayer;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class IngameOptionsPanel : MonoBehaviour
    {
        [SerializeField]
	    private Checkbox battleLogCheckBox;
        [SerializeField]
	    private Checkbox objectivesListCheckBox;
        [SerializeField]
	    private Checkbox shoulderCameraCheckBox;
        [SerializeField]
	    private Checkbox fullscreenCheckBox;
        [SerializeField]
        private Checkbox endTurnCheckBox;
        [SerializeField]
        private SwitchBar qualityBar;
        [SerializeField]
        private SwitchBar vsyncBar;
        [SerializeField]
	    private SwitchBar animationSpeedBar;
        [SerializeField]
	    private Slider musicSlider;
        [SerializeField]
	    private Slider sfxSlider;
        [SerializeField]
	    private Slider ambientSlider;
        [SerializeField]
	    private Slider voiceoverSlider;
        [SerializeField]
	    private Slider gammaSlider;

	    private int oldAC;
        /// <summary>
        /// Snapshot taken by SaveOld on enable. ResetOptions restores from it.
        /// </summary>
        private int oldQuality;
	    private int oldVSync;
	    private float oldGamma;

	    private float oldMusicVolume;
	    private float oldSFXVolume;
        private float oldAmbientVolume;
        private float oldVoiceoverVolume;

        private bool oldPOVCamera;
        private bool oldBattleLog;
        private bool oldObjectivesList;
        private bool oldFullscreen;
        private bool oldEndTurn;
	    private int oldAnimationSpeed;
        /// <summary>
        /// Suffixed with NORMAL, FAST or VERYFAST; the list position is the stored
        /// AnimationSpeedIndex.
        /// </summary>
        private readonly string animationSpeedLocalizationPrefix = "MENU_LIST_OPTIONS_GAMEPLAY_ANIMATIONSPEED_";
		/// <summary>
		/// Suffixed with each Unity quality level name in upper case, for example a level named
		/// Good becomes MENU_LIST_OPTIONS_VIDEO_QUALITY_GOOD.
		/// </summary>
		private readonly string qualitySettingsLocalizationPrefix = "MENU_LIST_OPTIONS_VIDEO_QUALITY_";

        private void Awake()
        {
        }




        /// <summary>
        /// Copies settings into the controls. The bars must already have their options from
        /// OnEnable. The gamma slider holds the reciprocal, so a gamma of 2 shows as 0.5.
        /// </summary>
        private void GetAndAdjustOptions()
        {
            qualityBar.SetCurrentIndex(SystemSettings.Instance.QualitySetting);
            vsyncBar.SetCurrentIndex(SystemSettings.Instance.VSyncSetting);
            gammaSlider.Result = 1f / SystemSettings.Instance.Gamma;

            musicSlider.Result = SystemSettings.Instance.MusicVolume;
            ambientSlider.Result = SystemSettings.Instance.AmbientVolume;
            voiceoverSlider.Result = SystemSettings.Instance.VoiceoverVolume;
            sfxSlider.Result = SystemSettings.Instance.SfxVolume;

            objectivesListCheckBox.Checked = SystemSettings.Instance.ObjectivesList;
            battleLogCheckBox.Checked = SystemSettings.Instance.BattleLog;

            shoulderCameraCheckBox.Checked = SystemSettings.Instance.POVCamera;
            fullscreenCheckBox.Checked = SystemSettings.Instance.Fullscreen;
            endTurnCheckBox.Checked = SystemSettings.Instance.EndTurnConfirmation;

            animationSpeedBar.SetCurrentIndex(SystemSettings.Instance.AnimationSpeedIndex);
        }





        /// <summary>
        /// Quality and vsync are read from the bars rather than from SystemSettings, so this must
        /// run after GetAndAdjustOptions has set them.
        /// </summary>
        private void SaveOld()
        {
            oldQuality = qualityBar.GetCurrentIndex();
            oldVSync = vsyncBar.GetCurrentIndex();
            oldGamma = SystemSettings.Instance.Gamma;

            oldMusicVolume = SystemSettings.Instance.MusicVolume;
            oldSFXVolume = SystemSettings.Instance.SfxVolume;
            oldAmbientVolume = SystemSettings.Instance.AmbientVolume;
            oldVoiceoverVolume = SystemSettings.Instance.VoiceoverVolume;

            oldObjectivesList = SystemSettings.Instance.ObjectivesList;
            oldBattleLog = SystemSettings.Instance.BattleLog;
            oldPOVCamera = SystemSettings.Instance.POVCamera;
            oldFullscreen = SystemSettings.Instance.Fullscreen;
	        oldAnimationSpeed = SystemSettings.Instance.AnimationSpeedIndex;
            oldEndTurn = SystemSettings.Instance.EndTurnConfirmation;
        }





        /// <summary>
        /// Quality and vsync are written only if their bars report a change, and the change flag is
        /// then cleared. Everything else was already written by the callbacks, so SaveOptions
        /// persists the full set.
        /// </summary>
        private void OnDisable()
        {
			if(this.qualityBar.HasChanged)
			{
				SystemSettings.Instance.QualitySetting = qualityBar.GetCurrentIndex();
                qualityBar.ResetHasChanged();

				// Add new here if needed if more settings are applied after save options.
			}
			
			if(this.vsyncBar.HasChanged)
			{
				SystemSettings.Instance.VSyncSetting = vsyncBar.GetCurrentIndex();			
				vsyncBar.ResetHasChanged();
				
				// Add new here if needed if more settings are applied after save options.
			}

            // Animation speed has no change callback here, so it is written on every disable.
            SystemSettings.Instance.AnimationSpeedIndex = animationSpeedBar.GetCurrentIndex();
            
            SystemSettings.Instance.SaveOptions();
        }



        /// <summary>
        /// Order matters: bar options first, then values, then the snapshot. The snapshot must
        /// capture what the controls show.
        /// </summary>
        private void OnEnable()
        {
            var names = new List<string>();
            // One label per Unity quality level, in Unity's order, so a bar index matches a
            // quality level index.
            foreach (string s in QualitySettings.names)
            {
                names.Add(Localizer.GetText(qualitySettingsLocalizationPrefix + s.ToUpper()));
            }
            qualityBar.SetOptions(names.ToArray(), SystemSettings.Instance.QualitySetting);

            var animLocNames = new List<string>();
            animLocNames.Add(Localizer.GetText(animationSpeedLocalizationPrefix + "NORMAL"));
            animLocNames.Add(Localizer.GetText(animationSpeedLocalizationPrefix + "FAST"));
            animLocNames.Add(Localizer.GetText(animationSpeedLocalizationPrefix + "VERYFAST"));
            animationSpeedBar.SetOptions(animLocNames.ToArray(), SystemSettings.Instance.AnimationSpeedIndex);

            // The vsync labels are the raw values, so bar index i is shown as "i" and stored as
            // VSyncSetting.
            string[] vsyncOptions = new string[] { "0", "1", "2" };
            vsyncBar.SetOptions(vsyncOptions, SystemSettings.Instance.VSyncSetting);

            GetAndAdjustOptions();

            SaveOld();
        }



#region Slider Callbacks
		
		/// <summary>
		/// Each slider callback applies its value to SystemSettings at once. The values are
		/// persisted only by SaveOptions in OnDisable.
		/// </summary>
		private void MusicVolumeChanged()
        {
            SystemSettings.Instance.MusicVolume = musicSlider.Result;
        }

        private void SFXVolumeChanged()
        {
            SystemSettings.Instance.SfxVolume = sfxSlider.Result;
        }

        private void AmbientVolumeChanged()
        {
            SystemSettings.Instance.AmbientVolume = ambientSlider.Result;
        }

        private void VoiceoverVolumeChanged()
        {
            SystemSettings.Instance.VoiceoverVolume = voiceoverSlider.Result;
        }

        /// <summary>
        /// The argument is ignored and the value is read from the slider. It is inverted back, for
        /// example 0.8 becomes a gamma of 1.25.
        /// </summary>
        private void GammaChanged(object result)
        {
            SystemSettings.Instance.Gamma = 1f / gammaSlider.Result;
        }
        #endregion

        #region Checkbox Callbacks
        //GAMEPLAY
        private void BattleLogChanged()
        {
            SystemSettings.Instance.BattleLog = battleLogCheckBox.Checked;
        }
        private void ObjectivesListChanged()
        {
            SystemSettings.Instance.ObjectivesList = objectivesListCheckBox.Checked;
        }
        //VIDEO
        private void FullscreenChanged()
        {
            SystemSettings.Instance.Fullscreen = fullscreenCheckBox.Checked;
        }
        private void ShoulderCameraChanged()
        {
            SystemSettings.Instance.POVCamera = shoulderCameraCheckBox.Checked;
        }
        private void EndTurnChanged()
        {
            SystemSettings.Instance.EndTurnConfirmation = endTurnCheckBox.Checked;
        }
        #endregion






        /// <summary>
        /// Restores the snapshot from SaveOld, setting each SystemSettings value and then its
        /// control. Gamma goes back to the slider as its reciprocal.
        /// </summary>
        private void ResetOptions()
        {
            SystemSettings.Instance.QualitySetting = oldQuality;
            qualityBar.SetCurrentIndex(oldQuality);

            SystemSettings.Instance.VSyncSetting = oldVSync;
            vsyncBar.SetCurrentIndex(oldVSync);

            SystemSettings.Instance.Gamma = oldGamma;
            gammaSlider.Result = 1f / oldGamma;

            SystemSettings.Instance.MusicVolume = oldMusicVolume;
            musicSlider.Result = oldMusicVolume;

            SystemSettings.Instance.SfxVolume = oldSFXVolume;
            sfxSlider.Result = oldSFXVolume;

            SystemSettings.Instance.AmbientVolume = oldAmbientVolume;
            ambientSlider.Result = oldAmbientVolume;

            SystemSettings.Instance.VoiceoverVolume = oldVoiceoverVolume;
            voiceoverSlider.Result = oldVoiceoverVolume;

            SystemSettings.Instance.Fullscreen = oldFullscreen;
            fullscreenCheckBox.Checked = oldFullscreen;

            SystemSettings.Instance.ObjectivesList = oldObjectivesList;
            objectivesListCheckBox.Checked = oldObjectivesList;

            SystemSettings.Instance.BattleLog = oldBattleLog;
            battleLogCheckBox.Checked = oldBattleLog;

            SystemSettings.Instance.POVCamera = oldPOVCamera;
            shoulderCameraCheckBox.Checked = oldPOVCamera;
            
            SystemSettings.Instance.EndTurnConfirmation = oldEndTurn;
            endTurnCheckBox.Checked = oldEndTurn;

            SystemSettings.Instance.AnimationSpeedIndex = oldAnimationSpeed;
            animationSpeedBar.SetCurrentIndex(oldAnimationSpeed);
        }
    }
}
