/*
 * Campaign tooltip built on ExpandingTooltip. ShowTooltip(campaign) fills the short view with the
 * campaign's progress, name and description, and records the campaign key and data that
 * ExpandTooltip and the select screen read later. Expansion fades the text out when it begins,
 * then fades the text and buttons back in when it completes.
 */
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI {
  public class CampaignTooltip : ExpandingTooltip {

    // variables

    public string SelectedCampaign { get; private set; }

    public CampaignData SelectedCampaignData { get; private set; }

    [SerializeField]
    private UIProgressBar progressBar;

    /// <summary>
    /// Fixed layout sizes for the base class's height handling.
    /// </summary>
    protected override void OnAwake() {
      normalContentHeight = 10;
      expandedContentHeight = 10;
      extraHeightOutsideOfBackground = 35;
    }

    protected override void OnExpandBegin() {
      FadeTextOut();
    }

    protected override void OnExpandComplete() {
      FadeTextIn();
      FadeButtonsIn();
    }

    // --- Tooltip

    public void ShowTooltip(string campaign) {
      // hide progress bar if campaign has no progress and move title/description to its place
      if(GarroTix.NetworkedCombatSystem.Model.WorldModel.Instance.GetCampaign(campaign).CampaignProgress() == 0) {
        progressBar.gameObject.SetActive(false);

        // The text moves to the bar's own spot: x is taken from textStartPosition and y is the
        // bar's y plus 10, so a bar at y -20 places the text at -10.
        Vector3 newPos = progressBar.transform.localPosition;
        newPos.x = textStartPosition.x;
        newPos.y = newPos.y + 10f;
        SetTextLabelPosition(newPos);
      } else {
        // show progress bar if campaign has progress and move title/description to original position
        if(!progressBar.gameObject.activeSelf) {
          progressBar.gameObject.SetActive(true);
        }
        // Progress is written on every show, and ResetTextLabelPosition undoes any shift left by
        // an earlier zero-progress campaign.
        progressBar.value = GarroTix.NetworkedCombatSystem.Model.WorldModel.Instance.GetCampaign(campaign).CampaignProgress();

        ResetTextLabelPosition();
      }
      ShowTooltip();
      // Progress comes from the world model, while the stored key and the localized text come from
      // MissionController's campaign data.
      SelectedCampaign = campaign;
      SelectedCampaignData = MissionController.Instance.GetCampaign(campaign);
      SetTitle(SelectedCampaignData.LocalizedCampaignName);
      SetText(SelectedCampaignData.LocalizedCampaignDescription, true);
    }

    public void ExpandTooltip() {
      // Does nothing until ShowTooltip has stored campaign data; otherwise it expands to the long
      // description.
      if(SelectedCampaignData != null) {
        ExpandTooltip(SelectedCampaignData.LocalizedCampaignDescriptionLong, true);
      }
    }
  }
}
