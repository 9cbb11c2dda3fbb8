/*
 * Describes one downloadable item through IDLCItem, where Apply unlocks the SwordOfHalcyon
 * campaign on the shared MissionController instance and Name and Description return constant text.
 */
using UnityEngine;

using Game;
using Game.Model;

namespace Game.Model.DLC
{
    public class SOHPack : IDLCItem
    {
        /// <summary>
        /// Static readonly, so callers read it from the type without creating an instance, and it
        /// cannot be reassigned.
        /// </summary>
        public static readonly uint ID = 246563;

        public void Apply()
        {
            MissionController.Instance.UnlockCampaign("SwordOfHalcyon", false);
        }

        public string Name
        {
            get { return "Sword of Halcyon Campaign"; }
        }

        public string Description
        {
            get { return "A good campaign"; }
        }
    }
}
