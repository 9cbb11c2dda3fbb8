/*
 * Describes one downloadable item through IDLCItem, where Apply unlocks the AshesToAshes campaign
 * on the shared MissionController instance and Name and Description return constant text.
 */
using UnityEngine;

using Game;
using Game.Model;

namespace Game.Model.DLC
{
    public class ATAPack : IDLCItem
    {
        /// <summary>
        /// Static readonly, so callers read it from the type without creating an instance, and it
        /// cannot be reassigned.
        /// </summary>
        public static readonly uint ID = 347980;

        public void Apply()
        {
            MissionController.Instance.UnlockCampaign("AshesToAshes", false);
        }

        public string Name
        {
            get { return "Ashes to Ashes"; }
        }

        public string Description
        {
            get { return "Salamanders campaign"; }
        }
    }
}
