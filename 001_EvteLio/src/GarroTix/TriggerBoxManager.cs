/*
 * Keeps trigger boxes keyed by their integer ID so light states can be pushed to them. Boxes with
 * ID 0 are refused, and a second box with a taken ID is dropped, leaving the first.
 * UpdateTriggerBoxes applies each ID-to-state entry instantly and skips IDs with no box.
 * SetTriggerLight goes to SHModel rather than the local boxes and does nothing without an
 * instance.
 */
using System.Collections.Generic;
using UnityEngine;
using GarroTix;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix
{
    public class TriggerBoxManager
    {
        private Dictionary<int, TriggerBox> triggerBoxes = new Dictionary<int, TriggerBox>();

        public TriggerBoxManager()
        {
        }

        /// <summary>
        /// Makes the ID 0 warning appear once per manager.
        /// </summary>
        private bool shownWarningID0 = false;

        public void RegisterTriggerBox(TriggerBox triggerBox)
        {
            if(triggerBox.ID == 0)
            {
                if (!shownWarningID0)
                    Debug.LW("This scene contains TriggerBoxes with ID 0. Fix TriggerBox ID's for this mission!");

                shownWarningID0 = true;

                return;    
            }

            if (triggerBoxes.ContainsKey(triggerBox.ID))
            {
                Debug.LW("This scene contains multiple TriggerBoxes with the same ID: " + triggerBox.ID);
                return;
            }  
                          
            triggerBoxes[triggerBox.ID] = triggerBox;
        }

        public void UpdateTriggerBoxes(Dictionary<int, bool> triggerLights)
        {
            foreach (var item in triggerLights)
            {
                if (triggerBoxes.ContainsKey(item.Key))
                {
                    triggerBoxes[item.Key].TurnLightsInstant(item.Value);
                }
            }
        }

        public void SetTriggerLight(int triggerBoxID, bool turnedOn)
        {
			if(SHModel.Instance != null)
			{
            	SHModel.Instance.SetTriggerLight(triggerBoxID, turnedOn);
			}
        }
    }
}
