/*
 * Describes one downloadable item through IDLCItem with a fixed ID, where Apply changes no state
 * and Name and Description both return the same text.
 */
using UnityEngine;

using Game;
using Game.Model;

namespace Game.Model.DLC
{
    public class ChapterPack : IDLCItem
    {
        public static readonly uint ID = 355900;

        public void Apply()
        {
            // Does nothing atm
        }

        public string Name
        {
            get { return "Chapter Pack 1"; }
        }

        public string Description
        {
            get { return "Chapter Pack 1"; }
        }
    }
}
