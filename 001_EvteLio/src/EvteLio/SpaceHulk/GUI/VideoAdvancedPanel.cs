/*
 * Edits five post-processing values as a preview that is either applied or reverted. OnEnable
 * snapshots the stored SystemSettings values into the old fields and loads them into the sliders.
 * Each change handler sends its slider value live to MainMenuController or, failing that,
 * IngameGUIManager, without touching SystemSettings. Apply stores the changed values, moves the
 * snapshot forward and saves. OnDisable writes the snapshot back and reapplies it to the active
 * controller, so unapplied previews are undone on close and applied ones stay.
 */
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class VideoAdvancedPanel: MonoBehaviour
    {
        [SerializeField]
        private UISlider gammaSlider;
        [SerializeField]
        private UISlider vignetteSlider;
        [SerializeField]
        private UISlider colorCorrectionSlider;
        [SerializeField]
        private UISlider bloomSlider;
        [SerializeField]
        private UISlider noiseGrainSlider;
        [SerializeField]
        private GameObject applyButton;

        /// <summary>
        /// Last stored or applied values. OnDisable restores exactly these, so Apply must update
        /// them or applied settings would be reverted on close.
        /// </summary>
        private float oldGamma;
        private float oldVignette;
        private float oldColorCorrection;
        private float oldBloom;
        private float oldNoiseGrain;

        private void OnEnable()
        {
            // SaveOld reads SystemSettings, not the sliders, so its order against the slider
            // assignments does not change the snapshot.
            SaveOld();
            gammaSlider.value = SystemSettings.Instance.Gamma;
            vignetteSlider.value = SystemSettings.Instance.Vignette;
            colorCorrectionSlider.value = SystemSettings.Instance.ColorCorrection;
            bloomSlider.value = SystemSettings.Instance.Bloom;
            noiseGrainSlider.value = SystemSettings.Instance.NoiseGrain;
        }

        private void OnDisable()
        {
            SystemSettings.Instance.Gamma = oldGamma;
            SystemSettings.Instance.Vignette = oldVignette;
            SystemSettings.Instance.ColorCorrection = oldColorCorrection;
            SystemSettings.Instance.Bloom = oldBloom;
            SystemSettings.Instance.NoiseGrain = oldNoiseGrain;

            // MainMenuController takes priority. IngameGUIManager is used only when no menu
            // controller exists; with neither present, only the stored settings are reverted.
            if (MainMenuController.Instance != null)
            {
                MainMenuController.Instance.SetGamma(oldGamma);
                MainMenuController.Instance.SetVignette(oldVignette);
                MainMenuController.Instance.SetColorCorrection(oldColorCorrection);
                MainMenuController.Instance.SetBloom(oldBloom);
                MainMenuController.Instance.SetNoiseGrain(oldNoiseGrain);
            }
            else if (IngameGUIManager.Instance != null)
            {
                IngameGUIManager.Instance.SetGamma(oldGamma);
                IngameGUIManager.Instance.SetVignette(oldVignette);
                IngameGUIManager.Instance.SetColorCorrection(oldColorCorrection);
                IngameGUIManager.Instance.SetBloom(oldBloom);
                IngameGUIManager.Instance.SetNoiseGrain(oldNoiseGrain);
            }
        }

        private void SaveOld()
        {
            oldGamma = SystemSettings.Instance.Gamma;
            oldVignette = SystemSettings.Instance.Vignette;
            oldColorCorrection = SystemSettings.Instance.ColorCorrection;
            oldBloom = SystemSettings.Instance.Bloom;
            oldNoiseGrain = SystemSettings.Instance.NoiseGrain;
        }

        private void OnButtonClicked(MonoBehaviour sender)
        {
            if (sender.name == "ApplyButton")
            {
                // Only values that differ from the snapshot are written. For example, with
                // oldBloom 0.5 and the slider at 0.7, Bloom becomes 0.7 and the snapshot moves to
                // the stored value. A later OnDisable then restores 0.7, not 0.5.
                if (oldGamma != gammaSlider.value)
                {
                    SystemSettings.Instance.Gamma = gammaSlider.value;
                    oldGamma = SystemSettings.Instance.Gamma;
                }

                if (oldVignette != vignetteSlider.value)
                {
                    SystemSettings.Instance.Vignette = vignetteSlider.value;
                    oldVignette = SystemSettings.Instance.Vignette;
                }

                if (oldColorCorrection != colorCorrectionSlider.value)
                {
                    SystemSettings.Instance.ColorCorrection = colorCorrectionSlider.value;
                    oldColorCorrection = SystemSettings.Instance.ColorCorrection;
                }

                if (oldBloom != bloomSlider.value)
                {
                    SystemSettings.Instance.Bloom = bloomSlider.value;
                    oldBloom = SystemSettings.Instance.Bloom;
                }

                if (oldNoiseGrain != noiseGrainSlider.value)
                {
                    SystemSettings.Instance.NoiseGrain = noiseGrainSlider.value;
                    oldNoiseGrain = SystemSettings.Instance.NoiseGrain;
                }

                // Saves even when nothing changed.
                SystemSettings.Instance.SaveOptions();
            }
        }

        /// <summary>
        /// Preview only: SystemSettings keeps its value until Apply.
        /// </summary>
        public void GammaChanged()
        {
            if (MainMenuController.Instance != null)
            {
                MainMenuController.Instance.SetGamma(gammaSlider.value);
            }
            else if (IngameGUIManager.Instance != null)
            {
                IngameGUIManager.Instance.SetGamma(gammaSlider.value);
            }
        }

        public void VignetteChanged()
        {
            if (MainMenuController.Instance != null)
            {
                MainMenuController.Instance.SetVignette(vignetteSlider.value);
            }
            else if (IngameGUIManager.Instance != null)
            {
                IngameGUIManager.Instance.SetVignette(vignetteSlider.value);
            }
        }

        public void ColorCorrectionChanged()
        {
            if (MainMenuController.Instance != null)
            {
                MainMenuController.Instance.SetColorCorrection(colorCorrectionSlider.value);
            }
            else if (IngameGUIManager.Instance != null)
            {
                IngameGUIManager.Instance.SetColorCorrection(colorCorrectionSlider.value);
            }
        }

        public void BloomChanged()
        {
            if (MainMenuController.Instance != null)
            {
                MainMenuController.Instance.SetBloom(bloomSlider.value);
            }
            else if (IngameGUIManager.Instance != null)
            {
                IngameGUIManager.Instance.SetBloom(bloomSlider.value);
            }
        }

        public void NoiseGrainChanged()
        {
            if (MainMenuController.Instance != null)
            {
                MainMenuController.Instance.SetNoiseGrain(noiseGrainSlider.value);
            }
            else if (IngameGUIManager.Instance != null)
            {
                IngameGUIManager.Instance.SetNoiseGrain(noiseGrainSlider.value);
            }
        }

        /// <summary>
        /// Writes and saves the defaults directly, then reruns OnEnable, which snapshots them and
        /// loads them into the sliders. The defaults therefore persist even if the panel closes
        /// without Apply.
        /// </summary>
        private void OnDefaultPressed()
        {
            SystemSettings.Instance.Gamma = SystemSettings.gammaDefault;
            SystemSettings.Instance.Vignette = SystemSettings.vignetteDefault;
            SystemSettings.Instance.ColorCorrection = SystemSettings.colorCorrectionDefault;
            SystemSettings.Instance.Bloom = SystemSettings.bloomDefault;
            SystemSettings.Instance.NoiseGrain = SystemSettings.noiseGrainDefault;
            SystemSettings.Instance.SaveOptions();
            OnEnable();
        }
    }
}
