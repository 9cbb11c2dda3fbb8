/*
 * Drives the campaign selection screen: hovering a campaign button shows the tooltip next to it,
 * clicking expands the tooltip to the long description, and confirming highlights that campaign's
 * icon and passes the tooltip's stored campaign key to GameScreen. The tooltip holds the shared
 * state, and its Expanded, FadingOut and SelectedCampaign values decide whether hover, leave and
 * click events act at all. Outside the editor, clicking a campaign whose DLC pack is not in use
 * opens the DLC overlay instead of the tooltip. The show, hide and transition handlers fade the
 * buttons, toggle their follow scripts and set the buy labels for packs not in use.
 */
using System.Collections;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI {
  public class CampaignSelectScreenAscension : GUIScreen {

    // variables

    [SerializeField]
    private CampaignTooltip tooltip;

    [SerializeField]
    private CampaignMenuButton[] campaignButtons;

    // campaign dots

    [SerializeField]
    private GameObject CampaignTokenSOD = null;
    [SerializeField]
    private GameObject CampaignTokenFOJ = null;
    [SerializeField]
    private GameObject CampaignTokenOMAH = null;
    [SerializeField]
    private GameObject CampaignTokenBS = null;
    [SerializeField]
    private GameObject CampaignTokenATA = null;
    [SerializeField]
    private GameObject CampaignTokenBOS = null;

    [SerializeField]
    private GameObject ifBuyLabel;
    [SerializeField]
    private GameObject salBuyLabel;
    [SerializeField]
    private GameObject daBuyLabel;

    /// <summary>
    /// Buttons start hidden and unhighlighted, and they fade in only when
    /// OnTransitionInFinishHandler runs.
    /// </summary>
    protected override void OnAwake() {
      foreach(CampaignMenuButton campaignButton in campaignButtons) {
        campaignButton.faderScr.Hide();
        resetAllCampaignButtonHighlights();
      }
    }

    /// <summary>
    /// Runs the hover and click steps for the newly clicked campaign, so the tooltip loads that
    /// campaign's key and text before the click path decides whether to expand.
    /// </summary>
    private IEnumerator ExpandTooltipAfterFade(ForwardEvent.SenderParameters parameters) {
      OnHoverCampaign(parameters);
      tooltip.HideText();
      OnClickCampaign(parameters);
      yield return true;
    }

    protected override void OnShowHandler() {
      tooltip.gameObject.SetActive(true);
      // Automatic Y offset is turned on only once the world model reports that a campaign has been
      // selected.
      if(GarroTix.NetworkedCombatSystem.Model.WorldModel.Instance.CurrentCampaignHasBeenSelected()) {
        tooltip.SetAutomaticYOffsetCalculation(true);
      }
      // Each buy label is shown only while its DLC pack is not in use.
      ifBuyLabel.SetActive(!Game.Model.DLC.DLCSystem.Instance.IsUsed(Game.Model.DLC.BSPack.ID));
      salBuyLabel.SetActive(!Game.Model.DLC.DLCSystem.Instance.IsUsed(Game.Model.DLC.ATAPack.ID));
      daBuyLabel.SetActive(!Game.Model.DLC.DLCSystem.Instance.IsUsed(Game.Model.DLC.BOSPack.ID));
    }

    protected override void OnHideHandler() {
      foreach(CampaignMenuButton campaignButton in campaignButtons) {
        // Buttons fade out and stop following their targets, and the tooltip is reset and
        // deactivated, so the next showing starts collapsed.
        campaignButton.faderScr.FadeOut();
        campaignButton.followScr.enabled = false;
      }
      tooltip.ResetTooltip();
      tooltip.gameObject.SetActive(false);
    }

    protected override void OnTransitionInFinishHandler() {
      foreach(CampaignMenuButton campaignButton in campaignButtons) {
        campaignButton.faderScr.FadeIn();
        campaignButton.followScr.enabled = true;
      }
    }

    protected override void OnTransitionOutFinishHandler() {
      foreach(CampaignMenuButton campaignButton in campaignButtons) {
        // Once the fade-out finishes, the buttons are hidden outright, which is the same state
        // OnAwake sets.
        campaignButton.faderScr.Hide();
      }
    }

    /// <summary>
    /// Maps a campaign key to its galaxy token; any key that is not listed, including
    /// "SinOfDamnation", falls back to the SOD token.
    /// </summary>
    private Transform GetCampaignGalaxyTarget(string campaign) {
      GameObject galaxyTarget = CampaignTokenSOD;
      if(campaign == "BorrowedShield") {
        galaxyTarget = CampaignTokenBS;
      }
      if(campaign == "FallOfJotunheim") {
        galaxyTarget = CampaignTokenFOJ;
      }
      if(campaign == "OfMenAndHonour") {
        galaxyTarget = CampaignTokenOMAH;
      }
      if(campaign == "BorrowedShield") {
        galaxyTarget = CampaignTokenBS;
      }
      if(campaign == "AshesToAshes") {
        galaxyTarget = CampaignTokenATA;
      }
      if(campaign == "BringerOfSorrow") {
        galaxyTarget = CampaignTokenBOS;
      }
      return galaxyTarget.transform;
    }

    /// <summary>
    /// Outside the editor, the three DLC campaigns are gated first. After that, a collapsed tooltip
    /// expands for the last hovered campaign, and an expanded tooltip showing another campaign is
    /// hidden and then reloaded by the coroutine. Clicking the campaign that is already expanded
    /// does nothing.
    /// </summary>
    private void OnClickCampaign(ForwardEvent.SenderParameters parameters) {
      if(!Application.isEditor && parameters.Parameter == "BorrowedShield" &&
        !Game.Model.DLC.DLCSystem.Instance.IsUsed(Game.Model.DLC.BSPack.ID)) {
        Game.Model.DLC.DLCSystem.Instance.CallDLCOverlay();
        return;
      }
      if(!Application.isEditor && parameters.Parameter == "AshesToAshes" &&
          !Game.Model.DLC.DLCSystem.Instance.IsUsed(Game.Model.DLC.ATAPack.ID)) {
        Game.Model.DLC.DLCSystem.Instance.CallDLCOverlay();
        return;
      }
      if(!Application.isEditor && parameters.Parameter == "BringerOfSorrow" &&
          !Game.Model.DLC.DLCSystem.Instance.IsUsed(Game.Model.DLC.BOSPack.ID)) {
        Game.Model.DLC.DLCSystem.Instance.CallDLCOverlay();
        return;
      }
      if(tooltip.Expanded) {
        if(tooltip.SelectedCampaign != parameters.Parameter) {
          tooltip.HideTooltip();
          // we have to wait until tooltip has been faded out
          StartCoroutine(ExpandTooltipAfterFade(parameters));
        }
      }
      else {
        tooltip.ExpandTooltip();
      }
    }

    private void OnHoverCampaign(ForwardEvent.SenderParameters parameters) {
      // Hover is ignored while an expanded tooltip is not fading out, so passing over other
      // buttons does not replace it; once it starts fading out, hover can load a new campaign.
      if(!tooltip.FadingOut && tooltip.Expanded) {
        return;
      }
      tooltip.ShowTooltip(parameters.Parameter);
      tooltip.SetNextToPermanent(parameters.Sender.gameObject);
    }

    private void OnLeaveCampaign(ForwardEvent.SenderParameters parameters) {
      // An expanded tooltip stays open when the pointer leaves; Cancel, the input panel or a click
      // on another campaign closes it instead.
      if(tooltip.Expanded) {
        return;
      }
      tooltip.HideTooltip();
    }

    // buttons

    public void OnConfirmPressed() {
      // All highlights are cleared before the chosen icon is lit, so at most one icon stays
      // highlighted.
      tooltip.ResetTooltip();
      resetAllCampaignButtonHighlights();
      highlightSelectedCampaignIcon(tooltip.SelectedCampaign);
      GameScreen.Instance.SelectCampaign(tooltip.SelectedCampaign);
    }

    public void OnCancelPressed() {
      tooltip.HideTooltip();
    }

    public void InputPanelPressed() {
      // A click on the background panel closes the tooltip only when it is expanded; a collapsed
      // hover tooltip is left to OnLeaveCampaign.
      if(tooltip.Expanded) {
        tooltip.HideTooltip();
      }
    }

    private void resetAllCampaignButtonHighlights() {
      foreach(CampaignMenuButton campaignButton in campaignButtons) {
        campaignButton.resetIconHighlight();
      }
    }

    /// <summary>
    /// The order of campaignButtons must match these indices: 0 SinOfDamnation, 1 FallOfJotunheim,
    /// 2 OfMenAndHonour, 3 BorrowedShield, 4 AshesToAshes, 5 BringerOfSorrow. A key that is not
    /// listed highlights nothing.
    /// </summary>
    private void highlightSelectedCampaignIcon(string selectedCampaign) {
      if(selectedCampaign == "SinOfDamnation") {
        campaignButtons[0].highlightIcon();
      }
      if(selectedCampaign == "FallOfJotunheim") {
        campaignButtons[1].highlightIcon();
      }
      if(selectedCampaign == "OfMenAndHonour") {
        campaignButtons[2].highlightIcon();
      }
      if(selectedCampaign == "BorrowedShield") {
        campaignButtons[3].highlightIcon();
      }
      if(selectedCampaign == "AshesToAshes") {
        campaignButtons[4].highlightIcon();
      }
      if(selectedCampaign == "BringerOfSorrow") {
        campaignButtons[5].highlightIcon();
      }
    }

  }

}
