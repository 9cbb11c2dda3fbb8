/*
 * Describes one downloadable item through IDLCItem, where Apply unlocks the DefilementOfHonour
 * campaign on the shared MissionController instance and Name and Description return constant text.
 */
using UnityEngine;

using Game;
using Game.Model;

namespace Game.Model.DLC
{
    public class DOHPack : IDLCItem
    {
        /// <summary>
        /// Static readonly, so callers read it from the type without creating an instance, and it
        /// cannot be reassigned.
        /// </summary>
        public static readonly uint ID = 246564;

        public void Apply()
        {
            MissionController.Instance.UnlockCampaign("DefilementOfHonour", false);
        }

        public string Name
        {
            get { return "Deflement of Honour campaign"; }
        }

        public string Description
        {
            get { return "A nice campaign"; }
        }
    }
}
