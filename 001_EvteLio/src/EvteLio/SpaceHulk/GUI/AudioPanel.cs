/*
 * Volume options panel that previews changes live and reverts them unless they are applied.
 * OnEnable snapshots the four current volumes and moves the sliders to them. The ...Changed
 * methods write a slider's value straight into SystemSettings, and OnDisable writes the snapshot
 * back. Apply refreshes the snapshot for changed sliders and saves, so the next OnDisable restores
 * the applied values.
 */
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
  public class AudioPanel : MonoBehaviour
  {
    [SerializeField]
    private UISlider musicSlider;
    [SerializeField]
    private UISlider sfxSlider;
    [SerializeField]
    private UISlider ambientSlider;
    [SerializeField]
    private UISlider voiceoverSlider;
    [SerializeField]
    private GameObject applyButton;

    /// <summary>
    /// Volumes captured on enable; OnDisable restores them and Apply refreshes them.
    /// </summary>
    private float oldMusicVolume;
    private float oldSFXVolume;
    private float oldAmbientVolume;
    private float oldVoiceoverVolume;

    /// <summary>
    /// Restores each volume from its snapshot and moves the slider to match, discarding any
    /// unapplied preview.
    /// </summary>
    private void ResetSliders()
    {
      SystemSettings.Instance.MusicVolume = this.oldMusicVolume;
      this.musicSlider.value = SystemSettings.Instance.MusicVolume;
      SystemSettings.Instance.SfxVolume = this.oldSFXVolume;
      this.sfxSlider.value = SystemSettings.Instance.SfxVolume;
      SystemSettings.Instance.AmbientVolume = this.oldAmbientVolume;
      this.ambientSlider.value = SystemSettings.Instance.AmbientVolume;
      SystemSettings.Instance.VoiceoverVolume = this.oldVoiceoverVolume;
      this.voiceoverSlider.value = SystemSettings.Instance.VoiceoverVolume;
    }

    private void SetSlidersNSaveOld()
    {
      this.oldMusicVolume = SystemSettings.Instance.MusicVolume;
      this.oldSFXVolume = SystemSettings.Instance.SfxVolume;
      this.oldAmbientVolume = SystemSettings.Instance.AmbientVolume;
      this.oldVoiceoverVolume = SystemSettings.Instance.VoiceoverVolume;
      this.musicSlider.value = SystemSettings.Instance.MusicVolume;
      this.sfxSlider.value = SystemSettings.Instance.SfxVolume;
      this.ambientSlider.value = SystemSettings.Instance.AmbientVolume;
      this.voiceoverSlider.value = SystemSettings.Instance.VoiceoverVolume;
    }

    private void OnEnable()
    {
      this.SetSlidersNSaveOld();
    }

    private void OnDisable()
    {
      this.ResetSliders();
    }

    private void OnButtonClicked(MonoBehaviour sender)
    {
      if(sender.name == "ApplyButton")
      {
        // The live setting may already hold the slider value through the ...Changed methods, so
        // the snapshot is what marks a change. Refreshing it keeps OnDisable from undoing the
        // apply.
        if(oldMusicVolume != musicSlider.value)
        {
          SystemSettings.Instance.MusicVolume = this.musicSlider.value;
          oldMusicVolume = SystemSettings.Instance.MusicVolume;
        }
        if(oldSFXVolume != sfxSlider.value)
        {
          SystemSettings.Instance.SfxVolume = this.sfxSlider.value;
          oldSFXVolume = SystemSettings.Instance.SfxVolume;
        }
        if(oldAmbientVolume != ambientSlider.value)
        {
          SystemSettings.Instance.AmbientVolume = this.ambientSlider.value;
          oldAmbientVolume = SystemSettings.Instance.AmbientVolume;
        }
        if(oldVoiceoverVolume != voiceoverSlider.value)
        {
          SystemSettings.Instance.VoiceoverVolume = this.voiceoverSlider.value;
          oldVoiceoverVolume = SystemSettings.Instance.VoiceoverVolume;
        }
        // Saves even when no slider changed.
        SystemSettings.Instance.SaveOptions();
      }
    }

    /// <summary>
    /// Previews the music volume without saving; the other three ...Changed methods do the same for
    /// their settings.
    /// </summary>
    public void MusicVolumeChanged()
    {
      SystemSettings.Instance.MusicVolume = this.musicSlider.value;
    }

    public void SFXVolumeChanged()
    {
      SystemSettings.Instance.SfxVolume = this.sfxSlider.value;
    }

    public void AmbientVolumeChanged()
    {
      SystemSettings.Instance.AmbientVolume = this.ambientSlider.value;
    }

    public void VoiceoverVolumeChanged()
    {
      SystemSettings.Instance.VoiceoverVolume = this.voiceoverSlider.value;
    }

    /// <summary>
    /// Writes the default volumes and saves, then reruns OnEnable so the defaults become the new
    /// snapshot and the sliders show them.
    /// </summary>
    private void OnDefaultPressed()
    {
      SystemSettings.Instance.MusicVolume = SystemSettings.musicVolumeDefault;
      SystemSettings.Instance.SfxVolume = SystemSettings.sfxVolumeDefault;
      SystemSettings.Instance.AmbientVolume = SystemSettings.ambientVolumeDefault;
      SystemSettings.Instance.VoiceoverVolume = SystemSettings.voiceoverVolumeDefault;

      SystemSettings.Instance.SaveOptions();

      this.OnEnable();
    }
  }
}
