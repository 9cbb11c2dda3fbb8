/*
 * Shows a list of campaigns with a detail panel. Show() and any DLC-installed message while the
 * screen is In rebuild the list, making one button per campaign from the prefab, plus a
 * random-mission entry in network mode. SetButtonInfo points each button's hover and release
 * handlers at OnButtonHover and OnButtonClicked on this object by method name, passing the
 * campaign key, or "?" for the random entry. Hovering fills the middle panel with the campaign's
 * name, image and description. Clicking opens mission selection for an unlocked campaign, starts
 * the multiplayer random pick for "?", or otherwise opens the DLC overlay.
 */
using System.Collections.Generic;
using Game.Model.DLC;
using UnityEngine;
using EvteLio.Helpers;
using GarroTix.Core;

namespace EvteLio.SpaceHulk.GUI
{
    public class SelectCampaign : GUIScreen, IMessageSubscriber
    {
        
        [SerializeField] private CampaignScreen campaignScreen;
        [SerializeField] private GUIScreen selectMissionScreen;
        [SerializeField] private UILabel campaignName;
        [SerializeField] private UILabel campaignDescription;
        [SerializeField] private UITexture campaignImage;
        [SerializeField] private GameObject middlePanel;
        
        private ShopItemScreen shopItemScreen;
        private Transform campaignList;
        [SerializeField] private UIGrid campaignListPanel;
        [SerializeField] private GameObject campaignButtonPrefab;
        private MenuButton currentSelectedButton;

        protected override void OnAwake()
        {
            // The lookup runs once here. ShowCampaignButton, HideCampaignButton and InitButtons
            // search under this transform, not under campaignListPanel where UpdateList adds
            // buttons.
            campaignList = transform.Find("RightPanel/CampaignList");
            shopItemScreen = ScreenReferences.Instance.ShopItemScreen;
        }

        private void Start()
        {
            // The detail panel starts hidden and is first shown when a campaign button is hovered.
            middlePanel.SetActive(false);
        }

        private void OnEnable()
        {
            // Subscribes whenever the object is enabled, and OnDisable removes it, so there is no
            // duplicate subscription across enable cycles.
            MessageBroker.Instance.AddSubscriber(CombatViewQueues.PurchaseQueue, this, new List<int>
            {
                2
            });
        }

        private void OnDisable()
        {
            MessageBroker.Instance.RemoveSubscriber(this);
        }

        private void ShowCampaignButton(string name)
        {
            // Looks up the child named name + "Button", for example "FooButton" for "Foo".
            MenuButton btn = campaignList.Find(name + "Button").GetComponent<MenuButton>();
            btn.State = MenuButton.ButtonState.Active;
        }

        private void HideCampaignButton(string name)
        {
            MenuButton btn = campaignList.Find(name + "Button").GetComponent<MenuButton>();
            btn.State = MenuButton.ButtonState.Inactive;
        }

        private void ShowCampaignInfo(string campaignKey, bool isOpen)
        {
            // Closes an open shop item screen so it does not sit alongside the campaign details.
            if (shopItemScreen.gameObject.activeSelf)
            {
                shopItemScreen.Hide();
            }
            CampaignData data = MissionController.Instance.GetCampaign(campaignKey);
            campaignName.text = data.LocalizedCampaignName;
            // The image is loaded by path from Resources, for example TextureKey "A" gives
            // "Levels/Textures/CampaignImage_A". A missing asset leaves the texture null.
            campaignImage.mainTexture =
                Resources.Load("Levels/Textures/CampaignImage_" + data.TextureKey) as Texture2D;
            campaignDescription.text = data.LocalizedCampaignDescription;
            IngameGUIManager.SetActive(middlePanel,true);
        }

        private void InitButtons()
        {
            MenuButton[] buttons = campaignList.GetComponentsInChildren<MenuButton>();
            foreach (MenuButton button in buttons)
            {
                button.ShowButtonImage = false;
            }
        }

        private void SetButtonInfo(MenuButton button, string name, string text, string parameter, bool isUnlocked, bool isDownloaded)
        {
            button.name = name;
            button.Text = text;
            button.onReleasedEventHandler.Parameter = parameter;
            button.onReleasedEventHandler.Target = gameObject;
            button.onReleasedEventHandler.IncludeParameter = true;
            button.onReleasedEventHandler.FunctionName = "OnButtonClicked";
            button.onHoverEventHandler.Parameter = parameter;
            button.onHoverEventHandler.Target = gameObject;
            button.onHoverEventHandler.IncludeParameter = true;
            button.onHoverEventHandler.FunctionName = "OnButtonHover";
            // The prefab's Icon becomes the status image, shifted 40 units left, and Icon is
            // cleared.
            button.ButtonImage = button.Icon;
            button.Icon = null;
            Vector3 tempPos = button.ButtonImage.transform.localPosition;
            tempPos.x -= 40;
            button.ButtonImage.transform.localPosition = tempPos;
            button.transform.localScale = new Vector3(1, 1, 1);
            // An unlocked but undownloaded campaign gets the "Download" sprite. A locked one keeps
            // the prefab icon sprite.
            if (isUnlocked && !isDownloaded)
            {
                button.ButtonImage.spriteName = "Download";
            }
            // The image shows unless the campaign is both unlocked and downloaded, so the random
            // entry (true, true) never shows one.
            button.ShowButtonImage = !isUnlocked || !isDownloaded;
            LocalizeMenuButton localize = button.GetComponent<LocalizeMenuButton>();
            // The Text assigned above is already localized text, and any LocalizeMenuButton on the
            // button is turned off.
            if (localize != null)
            {
                localize.enabled = false;
            }
        }

        private void UpdateList()
        {
            SortedDictionary<int, CampaignData> campaigns = MissionController.Instance.Campaigns;
            // Existing buttons are destroyed first, so repeated calls rebuild rather than append.
            campaignListPanel.transform.DestroyAllChildren(true);
            // The counter prefixes button names in dictionary order. The first campaign becomes
            // "999_Key", the second "998_Key", and so on.
            int order = 999;
            foreach (CampaignData campaign in campaigns.Values)
            {
                // Network mode skips campaigns not flagged Multiplayer.
                if (campaignScreen.IsNetworkMode && campaign.Multiplayer == false)
                {
                    continue;
                }
                bool isCampaignUnlocked = MissionController.Instance.IsCampaignUnlocked(campaign.CampaignKey);
                bool isCampaignDownloaded = MissionController.Instance.IsCampaignDownloaded(campaign.CampaignKey);
                MenuButton button = NGUITools.AddChild(campaignListPanel.gameObject, campaignButtonPrefab).GetComponent<MenuButton>();
                button.transform.localScale = Vector3.one;
                SetButtonInfo(button, order + "_" + campaign.CampaignKey, campaign.LocalizedCampaignName.ToUpper(), campaign.CampaignKey, isCampaignUnlocked, isCampaignDownloaded);
                order--;
            }
            // The random-mission entry is added after all campaigns and takes the next counter
            // value, e.g. "997_AnyButton" after two campaigns.
            if (campaignScreen.IsNetworkMode)
            {
                MenuButton button = NGUITools.AddChild(campaignListPanel.gameObject, campaignButtonPrefab).GetComponent<MenuButton>();
                SetButtonInfo(button, order + "_AnyButton", Localizer.GetText("MENU_TEXT_CAMPAIGN_SELECT_CAMPAIGN_RANDOMMISSION"), "?", true, true);
                order--;
            }
            // Asks the grid to lay out the newly added children.
            campaignListPanel.repositionNow = true;
        }

        public override void Show()
        {
            base.Show();
            // In network mode the details panel is hidden on each show until a button is hovered.
            if (campaignScreen.IsNetworkMode)
            {
                middlePanel.SetActive(false);
            }
            UpdateList();
        }

        private void OnButtonHover(ForwardEvent.SenderParameters parameters)
        {
            // "?" is the random-mission entry, which has no campaign details, so the panel is
            // hidden instead.
            if (parameters.Parameter == "?")
            {
                middlePanel.SetActive(false);
                return;
            }
            ShowCampaignInfo(parameters.Parameter, MissionController.Instance.IsCampaignUnlocked(parameters.Parameter));
        }

        private void OnButtonClicked(ForwardEvent.SenderParameters parameters)
        {
            if (parameters.Parameter == "?")
            {
                // An empty campaign string is passed for the random-mission choice.
                SelectMission.SelectMPMission(campaignScreen, string.Empty);
                return;
            }
            if (MissionController.Instance.IsCampaignUnlocked(parameters.Parameter))
            {
                // A new GUI state is created before hiding and switching to the mission screen.
                // SetCampaign is then delivered to that screen by message name with the campaign
                // key.
                GUIScreenManager.Instance.CreateNewState();
                Hide();
                campaignScreen.SwitchSubScreen(selectMissionScreen);
                selectMissionScreen.SendMessage("SetCampaign", parameters.Parameter);
                return;
            }
            CampaignData selectedCampaign = MissionController.Instance.GetCampaign(parameters.Parameter);
            // A locked campaign with DlcId 0 has nothing to open, so only an error is logged.
            if (selectedCampaign.DlcId == 0)
            {
                Debug.LogError("Steam DLC id is not specified for campaign: " + selectedCampaign.CampaignId);
                return;
            }
            DLCSystem.Instance.CallDLCOverlay(selectedCampaign.DlcId);
            
        }

        protected override void OnHideHandler()
        {
            base.OnHideHandler();
            if (shopItemScreen.gameObject.activeSelf)
            {
                shopItemScreen.Hide();
            }            
        }

        public void OnMessage(string queueName, Message message)
        {
            // Messages arriving while the screen is not fully In are dropped, and the list is
            // rebuilt on the next Show().
            if (State != ScreenStates.In)
            {
                return;
            }
            if (queueName != CombatViewQueues.PurchaseQueue)
            {
                return;
            }
            if (message.Is(PurchaseMessages.DLCInstalled))
            {
                UpdateList();
            }
        }
    }
}
