/*
 * Holds a campaign entry's fader and screen-follow references and dims or brightens its icon: full
 * alpha when highlighted, half alpha when reset, and nothing happens without an icon.
 */
using UnityEngine;
using EvteLio.SpaceHulk.View;

namespace EvteLio.SpaceHulk.GUI
{
    public class CampaignMenuButton : MonoBehaviour
    {
        [SerializeField]
        private UISprite campaignIcon;

        public NGUIAlphaFader faderScr;
        public FollowObjectInScreenSpace followScr;

        public void highlightIcon()
        {
            if (campaignIcon)
                campaignIcon.alpha = 1f;
        }

        public void resetIconHighlight()
        {
            if (campaignIcon)
                campaignIcon.alpha = 0.5f;
        }
    }
}
