/*
 * Declares the shop's category set and serialized references to an item prefab, item grid, item
 * detail screen and restore-purchases button; it defines no behavior of its own.
 */
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class ShopScreen : GUIScreen
    {
        public enum ShopCategory
        {
            None,
            Featured,
            Skins,
            Campaigns,
            Chapters
        }

        [SerializeField]
        private GameObject itemPrefab;

        [SerializeField]
        private UIGrid itemListPanel;

        [SerializeField]
        private ShopItemScreen shopItemScreen;

        [SerializeField]
        private MenuButton restorePurchasesButton;
    }
}
