/*
 * Pop-up screen that lets the player pick an animation speed. Showing it blocks HUD input and
 * fills the switch bar with three localized speed names, set to the stored index. Escape and the
 * ApplyButton both store the chosen index, save options and hide. Hiding unblocks the HUD and
 * raises OnCloseEvent if anything has subscribed.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace EvteLio.SpaceHulk.GUI
{
  public class AnimationSpeedNotification : GUIScreen
  {
    [SerializeField]
    private SwitchBar animationSpeed;
    [SerializeField]
    private GameObject hudInputBlocker;

    public System.Action OnCloseEvent;

    private readonly string animationSpeedLocalizationPrefix = "MENU_LIST_OPTIONS_GAMEPLAY_ANIMATIONSPEED_";
    
    protected override void OnHideHandler()
    {
      this.hudInputBlocker.SetActive(false);
      if(OnCloseEvent != null){OnCloseEvent();}
    }

    public void Update()
    {
      if(Input.GetKeyDown(KeyCode.Escape))
      {
        this.OnContinuePressed();
      }
    }

    protected override void OnShowHandler()
    {
      this.hudInputBlocker.SetActive(true);
      // The list order defines the stored index: 0 is NORMAL, 1 is FAST and 2 is VERYFAST,
      // matching the list GameplayPanel builds for the same setting.
      List<string> animationSpeeds = new List<string>();

      animationSpeeds.Add(Localizer.GetText(this.animationSpeedLocalizationPrefix + "NORMAL"));
      animationSpeeds.Add(Localizer.GetText(this.animationSpeedLocalizationPrefix + "FAST"));
      animationSpeeds.Add(Localizer.GetText(this.animationSpeedLocalizationPrefix + "VERYFAST"));

      this.animationSpeed.SetOptions(animationSpeeds.ToArray(), SystemSettings.Instance.AnimationSpeedIndex);
      this.animationSpeed.SetCurrentIndex(SystemSettings.Instance.AnimationSpeedIndex);
    }

    /// <summary>
    /// Receives clicks from child buttons; only a sender named exactly ApplyButton commits the
    /// choice.
    /// </summary>
    private void OnButtonClicked(MonoBehaviour sender)
    {
      if(sender.name == "ApplyButton")
      {
        this.OnContinuePressed();
      }
    }

    private void OnContinuePressed()
    {         
      SystemSettings.Instance.AnimationSpeedIndex = this.animationSpeed.GetCurrentIndex();

      SystemSettings.Instance.SaveOptions();

      this.Hide();
    }
  }
}
