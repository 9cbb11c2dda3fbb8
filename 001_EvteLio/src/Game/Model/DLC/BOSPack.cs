/*
 * Describes one downloadable item through IDLCItem, where Apply unlocks the BringerOfSorrow
 * campaign on the shared MissionController instance and Name and Description return constant text.
 */
using UnityEngine;

using Game;
using Game.Model;

namespace Game.Model.DLC
{
    public class BOSPack : IDLCItem
    {
        /// <summary>
        /// Static readonly, so callers read it from the type without creating an instance, and it
        /// cannot be reassigned.
        /// </summary>
        public static readonly uint ID = 347981;

        public void Apply()
        {
            MissionController.Instance.UnlockCampaign("BringerOfSorrow", false);
        }

        public string Name
        {
            get { return "Bringer of Sorrow"; }
        }

        public string Description
        {
            get { return "Dark Angels campaign"; }
        }
    }
}
