/*
 * A click on the button named rerollBtn performs a RetryCPAction; every click, that one or any
 * other, then hides the panel.
 */
using EvteLio.SpaceHulk.GUI;

using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem.GameActions;

using UnityEngine;

public class RerollPanel : MonoBehaviour
{
	public UILabel cpLabel;

    private void OnButtonClicked(EvteLio.SpaceHulk.GUI.Button sender)
    {
        if (sender.name == "rerollBtn")
        {
            ActionManager.Instance.PerformAction(new RetryCPAction());
        }

        NGUITools.SetActive(this.gameObject, false);
    }
}
