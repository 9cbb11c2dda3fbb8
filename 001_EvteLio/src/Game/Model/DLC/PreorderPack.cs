/*
 * Describes one downloadable item through IDLCItem with a fixed ID and constant Name and
 * Description, and Apply has an empty body, so calling it changes nothing.
 */
using UnityEngine;

using Game;
using Game.Model;

namespace Game.Model.DLC
{
    public class PreorderPack : IDLCItem
    {
        public static readonly uint ID = 246561;

        public void Apply()
        {
        }

        public string Name
        {
            get { return "Preorder DLC."; }
        }

        public string Description
        {
            get { return "Only available for those who pre-purchased the game"; }
        }
    }
}
