/*
 * Explains what a swap will do in a tooltip. The text depends on whether the selected terminator
 * and this button's unit are in the squad layout or in the reserve.
 */
using System;
using UnityEngine;
using GarroTix.NetworkedCombatSystem.Model;
using EvteLio.SpaceHulk.GUI;

public class TerminatorUnitSwapButton : MonoBehaviour
{
    public TerminatorUnitMenuButton TerminatorButton;

    [SerializeField]
    StatsTooltip tooltip;

    void OnHoverSwap()
    {
        SquadLayout layout = WorldModel.Instance.SquadLayout;
        bool selectedIsReserve = !layout.Contains(GameScreen.Instance.SelectedTerminator);
        bool hoveredIsReserve = !layout.Contains(TerminatorButton.GenUnit);
        // If both are in squads, the text describes a swap between squads. If the selected unit is
        // in reserve and the hovered one is in a squad, it describes a deploy. Whenever the
        // hovered unit is in reserve, it describes placing into reserve.
        if(!selectedIsReserve && !hoveredIsReserve)
        {
            // The texts are passed unlocalized. This object is the target, so repeat hovers only
            // refresh the text.
            tooltip.ShowTooltip(
                "Swap Terminator Squads",
                "Move Brother " + GameScreen.Instance.SelectedTerminator.Name + " to other squad replacing Brother " + TerminatorButton.GenUnit.Name, this, false);
        }
        else if (selectedIsReserve && !hoveredIsReserve)
        {
            tooltip.ShowTooltip(
                "Deploy Terminator From Reserve",
                "Deploy Brother " + GameScreen.Instance.SelectedTerminator.Name + " from reserve to squad replacing Brother " + TerminatorButton.GenUnit.Name, this, false);
        }
        else
        {
            tooltip.ShowTooltip(
                "Place Terminator Into Reserve",
                "Move Brother " + GameScreen.Instance.SelectedTerminator.Name + " to the reserve pool and activate Brother " + TerminatorButton.GenUnit.Name, this, false);
        }

        tooltip.SetNextToScreenSpace(gameObject);
    }    

    void OnLeaveSwap()
    {
        // Hiding also resets the tooltip's target, so the next hover opens the tooltip again.
        tooltip.HideTooltip();
    }
}
