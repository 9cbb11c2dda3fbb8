/*
 * Holds references to a shop item's heading, image, description, price and buy button, and hides
 * its own GameObject through IngameGUIManager.SetActive.
 */
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class ShopItemScreen : MonoBehaviour
    {
        [SerializeField]
        private UILabel headingLabel;

        [SerializeField]
        private UITexture imageTexture;

        [SerializeField]
        private UILabel descriptionLabel;

        [SerializeField]
        private UILabel priceLabel;

        [SerializeField]
        private MenuButton buyButton;

        public void Hide()
        {
            IngameGUIManager.SetActive(this.gameObject, false);
        }
    }
}
