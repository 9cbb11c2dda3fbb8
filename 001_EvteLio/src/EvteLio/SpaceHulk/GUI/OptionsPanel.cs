/*
 * Edits the system settings through sliders and a checkbox. OnEnable copies the current values
 * into the controls and turns on mouse capture for this panel, and each change handler writes
 * straight back to SystemSettings. The OK button saves and closes the panel, and the quit button
 * exits the game.
 */
namespace EvteLio.SpaceHulk.GUI
{
    using UnityEngine;

    public class OptionsPanel : MonoBehaviour
    {
        #region Fields

        [SerializeField]
        private Slider gammaSlider;

        [SerializeField]
        private Slider musicVoloumeSlider;

        [SerializeField]
        private Slider sfxVolumeSlider;

        [SerializeField]
        private Checkbox screenEdgeScrollCheckbox;

        #endregion
        #region Methods
        public void ShowQuitToMenu()
        {
        }

        private void OnEnable()
        {
            // The gamma slider shows the reciprocal of the stored gamma, e.g. gamma 2 shows as
            // 0.5; GammaChanged inverts it back.
            this.gammaSlider.Result = 1.0f / SystemSettings.Instance.Gamma;
            this.musicVoloumeSlider.Result = SystemSettings.Instance.MusicVolume;
            this.sfxVolumeSlider.Result = SystemSettings.Instance.SfxVolume;
            this.screenEdgeScrollCheckbox.Checked = SystemSettings.Instance.ScreenEdgeScroll;
            CaptureMouseEvents.EnableFor(this.gameObject);
        }

        private void OnDisable()
        {
            // Releases the mouse capture turned on in OnEnable.
            CaptureMouseEvents.Disable();
        }

        private void OnButtonClicked(MonoBehaviour sender)
        {
            if (sender.name == "OKButton")
            {
                // The handlers below apply changes live; they are only saved when OK is pressed.
                SystemSettings.Instance.SaveOptions();
                this.gameObject.SetActive(false);
            }
            else if (sender.name == "QuitButton")
            {
                GameManager.Exit(false);
            }
        }

        private void GammaChanged(object result)
        {
            SystemSettings.Instance.Gamma = 1 / this.gammaSlider.Result;
        }

        private void MusicVolumeChanged(object result)
        {
            SystemSettings.Instance.MusicVolume = this.musicVoloumeSlider.Result;
        }

        private void SfxVolumeChanged(object result)
        {
            SystemSettings.Instance.SfxVolume = this.sfxVolumeSlider.Result;
        }

        private void ScreenEgdeScrollChanged(MonoBehaviour sender)
        {
            SystemSettings.Instance.ScreenEdgeScroll = this.screenEdgeScrollCheckbox.Checked;
        }
        #endregion
    }
}
