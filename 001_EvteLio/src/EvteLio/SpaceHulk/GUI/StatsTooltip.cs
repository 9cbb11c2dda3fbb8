/*
 * Shows a localized or literal title and text for a hovered object. It remembers that object so
 * repeated hovers only refresh the contents instead of reopening the tooltip, and HideTooltip
 * forgets it.
 */
using UnityEngine;
using GarroTix.NetworkedCombatSystem.Model;

namespace EvteLio.SpaceHulk.GUI
{
    public class StatsTooltip : ExpandingTooltip
    {
        object currentTarget = null;

        protected override void OnAwake()
        {
            normalContentHeight = 30;
            expandedContentHeight = 80;
        }

        public void ShowTooltip(string titleID, string textID, object target, bool localizeText = true)
        {
            // A null target equals both the initial and the hidden state, so calls with null only
            // update the contents and never reach the base ShowTooltip.
            if (currentTarget == target)
            {
                SetContents(titleID, textID, localizeText);
                return;
            }

            currentTarget = target;
            ShowTooltip();
            SetContents(titleID, textID, localizeText);
        }

        /// <summary>
        /// With localizeText false, the IDs are displayed as literal text.
        /// </summary>
        void SetContents(string titleID, string textID, bool localizeText = true)
        {
            if (localizeText)
            {
                SetTitle(Localizer.GetText(titleID));
                SetText(Localizer.GetText(textID), true);
            }
            else
            {
                SetTitle(titleID);
                SetText(textID, true);
            }
        }

        public override void HideTooltip()
        {
            base.HideTooltip();
            currentTarget = null;
        }
    }
}
