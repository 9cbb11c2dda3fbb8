/*
 * Describes one downloadable item through IDLCItem, where Apply unlocks the FangsOfFenris campaign
 * on the shared MissionController instance and Name and Description return constant text.
 */
using UnityEngine;

using Game;
using Game.Model;

namespace Game.Model.DLC
{
    public class FOFPack : IDLCItem
    {
        /// <summary>
        /// Static readonly, so callers read it from the type without creating an instance, and it
        /// cannot be reassigned.
        /// </summary>
        public static readonly uint ID = 274430;

        public void Apply()
        {
            MissionController.Instance.UnlockCampaign("FangsOfFenris", false);
        }

        public string Name
        {
            get { return "Fangs of Fenris chapter"; }
        }

        public string Description
        {
            get { return "A nice chapter"; }
        }
    }
}
