/*
 * Builds a button tooltip on each read: the stored base text, then an AP cost, a Psi cost, an
 * extra hint line and, once IncludeTargetDataInTooltip has run, a hit-chance line for a given
 * weapon and target.
 */
using EvteLio.SpaceHulk.GUI;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

public class ActionButton : Button {

    public int APCost;
    public int PsiCost;

    public string AdditionalHintText;

    private bool includeTargetData = false;

    private string targetDataText;

    public override string ToolTipText {
        get {
            string tooltip = base.ToolTipText;
            // Any nonzero AP cost is shown, negative ones included, while the Psi cost appears
            // only when it is positive.
            if (APCost != 0) {
                tooltip += " " + IngameGUIManager.APCostString(APCost);
            }
            if (PsiCost > 0) {
                tooltip += " (" + PsiCost + " " + Localizer.GetText("GAME_TEXT_UNITPANEL_PSI") + ")";
            }
            if (AdditionalHintText != string.Empty) {
                tooltip += "\n" + AdditionalHintText;
            }
            if (this.includeTargetData) {
                tooltip += "\n" + this.targetDataText;
            }
            return tooltip;
        }
        set {
            base.ToolTipText = value;
        }
    }

    public void IncludeTargetDataInTooltip(SHWeapon weapon, SHUnit target) {
        this.includeTargetData = true;
        string _description = string.Empty;
        // Hit chance is measured against the target's SafeTile; the description filled through the
        // ref argument is not used.
        float diceProtoHit = weapon.GetPercentHit(target.SafeTile, false, false, ref _description);
        this.targetDataText = string.Format(Localizer.GetText("GAME_TEXT_TILEINFO_PROTOHITENEMY"), diceProtoHit.ToString());
    }
}
