/*
 * Describes one downloadable item through IDLCItem, where Apply changes nothing and the Name and
 * Description text matches SkinsBehemothPack, so only ID tells them apart.
 */
using UnityEngine;

using Game;
using Game.Model;

namespace Game.Model.DLC
{
    public class SkinsPack : IDLCItem
    {
        public static readonly uint ID = 246562;

        public void Apply()
        {
        }

        public string Name
        {
            get { return "Skins pack"; }
        }

        public string Description
        {
            get { return "Alternative skins for your Genestealers !"; }
        }
    }
}
