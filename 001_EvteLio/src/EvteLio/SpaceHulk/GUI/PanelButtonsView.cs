/*
 * Keeps one current panel and one highlighted button and swaps both in Switch, panel first. The
 * old panel is hidden, or destroyed if the constructor flag asks for it, and the old button goes
 * back to Active. Clear passes nulls, leaving nothing open or selected.
 */
using System;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class PanelButtonsView
    {
        public PanelButtonsView(bool destroyPanelAfterUse)
        {
            this.destroyPanelAfterUse = destroyPanelAfterUse;
        }

        #region PRIVATE & PROTECTED METHODS

        private void SwitchSelectedButton(MenuButton newButton)
        {
            // Null on the first switch, so there is no previous button to reset.
            if(currentButton != null)
                currentButton.State = MenuButton.ButtonState.Active;

            currentButton = newButton;

            if (newButton != null)
                newButton.State = MenuButton.ButtonState.Selected;
        }

        private void SwitchSelectedPanel(GameObject newPanel)
        {
            // Passing the panel that is already current leaves it untouched, so it is neither
            // hidden nor destroyed by re-selecting it.
            if (currentPanel != null && currentPanel != newPanel)
            {
                if (!destroyPanelAfterUse)
                    currentPanel.SetActive(false);
                else
                    UnityEngine.Object.Destroy(currentPanel);
            }

            currentPanel = newPanel;

            if (newPanel != null)
                newPanel.SetActive(true);            
        }

        #endregion

        private GameObject currentPanel;
        private MenuButton currentButton;

        private readonly bool destroyPanelAfterUse;

        public void Clear()
        {
            Switch(null, null);
        }

        public void Switch(GameObject newPanel, MenuButton newButton)
        {
            SwitchSelectedPanel(newPanel);
            SwitchSelectedButton(newButton);
        }
    }

}
