/*
 * Describes one downloadable item through IDLCItem, where Apply unlocks the BorrowedShield
 * campaign on the shared MissionController instance and Name and Description return constant text.
 */
using UnityEngine;

using Game;
using Game.Model;

namespace Game.Model.DLC
{
    public class BSPack : IDLCItem
    {
        /// <summary>
        /// Static readonly, so callers read it from the type without creating an instance, and it
        /// cannot be reassigned.
        /// </summary>
        public static readonly uint ID = 335260;

        public void Apply()
        {
            MissionController.Instance.UnlockCampaign("BorrowedShield", false);
        }

        public string Name
        {
            get { return "Borrowed Shield"; }
        }

        public string Description
        {
            get { return "Imperial Fists campaign"; }
        }
    }
}
