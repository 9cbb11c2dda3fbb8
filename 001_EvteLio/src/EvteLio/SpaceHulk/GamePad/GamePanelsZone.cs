/*
 * Moves gamepad focus between GUI panels linked as a graph of left, right, up and down neighbours,
 * and forwards activate and back messages to the focused panel. The constructor builds the graph
 * for the current player, and only Faction1 gets panels: a two-panel ring of the unit panel and
 * the tools panel. A direction message is first offered to the focused panel and only moves focus
 * if that panel does not handle it. OnHandle refuses all input while no graph was built.
 */
using EvteLio.SpaceHulk.GUI;
using GarroTix.NetworkedCombatSystem;
using UnityEngine;

namespace EvteLio.SpaceHulk.GamePad
{
    public class GamePanelsZone : IGamePadZone
    {
        /// <summary>
        /// Start of the panel graph; stays null when the constructor built none, which OnHandle
        /// checks before each message.
        /// </summary>
        private PanelItem rootPanel;
        /// <summary>
        /// Panel that receives activate and back messages and where direction searches start.
        /// </summary>
        private PanelItem selectedPanel;

        public GamePanelsZone()
        {
            InitDeployPhasePanels();
        }

        private void InitDeployPhasePanels()
        {
            rootPanel = null;
            selectedPanel = null;

            // The faction is read only here at construction, so the graph does not follow later
            // player changes.
            Player player = SHTurnController.Instance.GetCurrentPlayer();
            if (player.Faction == UnitFaction.Faction1)
            {
                PanelItem panelUnit = new PanelItem(IngameGUIManager.Instance.faction1Elements.UnitPanel);
                PanelItem panelTools = new PanelItem(IngameGUIManager.Instance.toolsPanel);
                // The tools panel and the unit panel point left and right at each other.
                panelTools.SetSiblings(panelUnit, panelUnit, null, null);
                // Up and down are null, so those directions end the search in FirstPanel at once.
                panelUnit.SetSiblings(panelTools, panelTools, null, null);

                // allways is faction1Elements.UnitPanel
                rootPanel = panelUnit;
                selectedPanel = panelUnit;

            }
        }

        /// <summary>
        /// Offers the message to the panel first; true means the panel used it and currentPanel is
        /// unchanged. Otherwise it moves currentPanel one link in that direction and returns false;
        /// any message other than Left, Up or Down is treated as Right, and the new value may be
        /// null.
        /// </summary>
        private bool GetNextPanel(ref PanelItem currentPanel, GUIMessages message)
        {
            if(currentPanel.Item.OnHandle(message))
            {
                return true;
            }

            if (message == GUIMessages.LeftButton)
            {
                currentPanel = currentPanel.Left;
            }
            else if(message == GUIMessages.UpButton)
            {
                currentPanel = currentPanel.Up;
            }
            else if(message == GUIMessages.DownButton)
            {
                currentPanel = currentPanel.Down;
            }
            else // R
            {
                currentPanel = currentPanel.Right;
            }
            return false;
        }

        /// <summary>
        /// Walks links from the selected panel, offering the message to each panel reached, and
        /// selects the first one that handles it. Example with the ring: if the unit panel does not
        /// handle Left, the walk moves to tools. If tools handles Left, tools becomes selected;
        /// otherwise the walk returns to the unit panel and stops with the selection unchanged.
        /// </summary>
        private void FirstPanel(ref PanelItem selectedPanel, GUIMessages message)
        {
            PanelItem firstSelectedPanel = selectedPanel;
            PanelItem nextPanel = firstSelectedPanel;
            int maxTries = 0;

            while (!GetNextPanel(ref nextPanel, message))
            {

                // A dead end or a full loop back to the start leaves the selection as it was.
                if (nextPanel is null || nextPanel == firstSelectedPanel)
                {
                    return;
                }
                Debug.LW("Next Panel: " + nextPanel.Item.ToString()	 + " selected: " + selectedPanel.Item.ToString());
                maxTries++;
                // Caps the walk at six moves, so a cycle that never returns to the start cannot
                // loop forever.
                if (maxTries > 5)
                {
                    return; // too long operation
                }

            }
            // Reached only when a panel handled the message, so focus lands on the panel that used
            // it.
            selectedPanel = nextPanel;
        }


        private void DirectionButtons(GUIMessages message)
        {
            FirstPanel(ref selectedPanel, message);
        }

        private void ActivateButton(GUIMessages message)
        {
            // Press and release are both forwarded, so the panel sees the full press and release
            // pair.
            selectedPanel.Item.OnHandle(message);
        }


        private void BackButton(GUIMessages message)
        {
            selectedPanel.Item.OnHandle(message);
        }



        public void OnHandle(GUIMessages message)
        {
            // Logs and ignores the message, since the handlers below reach through selectedPanel.
            if (rootPanel == null)
            {
                Debug.LogError("GamePanelsZone:GetNextPanel => rootPanel is null!");
                return;
            }

            if (message == GUIMessages.LeftButton
                || message == GUIMessages.RightButton
                || message == GUIMessages.UpButton
                || message == GUIMessages.DownButton
                )
            {
                DirectionButtons(message);
            }
            else if (message == GUIMessages.ActivatePressedButton || message == GUIMessages.ActivateReleasedButton )
            {
                ActivateButton(message);
            }
            else if (message == GUIMessages.BackPressedButton
                || message == GUIMessages.BackReleasedButton)
            {
                BackButton(message);
            }
        }

        /// <summary>
        /// Node of the panel graph: wraps a panel and holds its four neighbours, any of which may
        /// be null.
        /// </summary>
        private class PanelItem
        {
            public PanelItem(IGamePadPanel item)
            {
                Item = item;
            }
            public PanelItem Left { get; private set; }
            public PanelItem Right { get; private set; }
            public PanelItem Up { get; private set; }
            public PanelItem Down { get; private set; }
            public IGamePadPanel Item { get; private set; }
            public void SetSiblings(PanelItem left,
                                    PanelItem right,
                                    PanelItem up,
                                    PanelItem down
            )
            {
                Left = left;
                Right = right;
                Up = up;
                Down = down;
            }
        }
    }
}
