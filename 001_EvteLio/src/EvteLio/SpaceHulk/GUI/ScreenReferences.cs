using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Scene object that gives screens access to the menu screens they switch to.
    /// </summary>
    public class ScreenReferences : MonoBehaviour
    {
        public BriefingScreen BriefingScreen;
        public CampaignScreen CampaignScreen;
        public MPCampaignScreen MPCampaignScreen;
        public MainMenuScreen MainMenuScreen;
        public MultiplayerScreen MultiPlayerScreen;
        public ShopItemScreen ShopItemScreen;

        public static ScreenReferences Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
