/*
 * Builds the multiplayer mission picker as two levels. The first level lists multiplayer campaigns
 * plus random-match buttons, and the second lists one campaign's missions. Both levels are rebuilt
 * from MissionController data into the same UIGrid, replacing the previous buttons. Clicks come
 * back by name through each button's forwarded release event. Random choices and chosen missions
 * are passed on through MissionSelect. A locked campaign opens the DLC overlay instead.
 */
using System;
using System.Linq;
using UnityEngine;
using dk.evtelio.sh.data;
using EvteLio.Helpers;

namespace EvteLio.SpaceHulk.GUI
{
	public class MissionsPanel : MonoBehaviour
	{
		public event MissionSelectDelegate MissionSelect;

		public delegate void MissionSelectDelegate(string missionKey);

		[SerializeField]
		GameObject missionButtonPrefab;

		[SerializeField]
		UIGrid missionListPanel;

		public bool VersusMode { get; set; }

		public bool CampaignMode { get; private set; }

		void OnEnable()
		{
			UpdateCampaignList();
		}

		void OnDisable()
		{
			// Buttons are removed when the panel is disabled, and OnEnable rebuilds the campaign
			// list each time the panel is shown again.
			TransformHelper.DestroyAllChildren(missionListPanel.transform, true);
		}

		void SetCampaignButtonInfo(MenuButton button,
			string name, string text, string parameter,
			bool isUnlocked, bool isDownloaded)
		{
			button.name = name;
			button.Text = text;
			button.onReleasedEventHandler.Parameter = parameter;
			button.onReleasedEventHandler.Target = gameObject;
			button.onReleasedEventHandler.IncludeParameter = true;
			button.onReleasedEventHandler.FunctionName = "OnCampaignButtonClicked";

			// The prefab's Icon sprite is moved into the ButtonImage slot and shifted 40 units
			// left, and Icon is cleared.
			button.ButtonImage = button.Icon;
			button.Icon = null;
			
			var pos = button.ButtonImage.transform.localPosition;
			
			pos.x -= 40;
			button.ButtonImage.transform.localPosition = pos;

			// Only an unlocked campaign that is not downloaded gets the "Download" sprite. A
			// locked campaign keeps the sprite that was moved over from Icon.
			if(isUnlocked && !isDownloaded)
			{
				button.ButtonImage.spriteName = "Download";
			}
			
			// The image is hidden only when the campaign is both unlocked and downloaded.
			button.ShowButtonImage = !isUnlocked || !isDownloaded;
		}

		void UpdateCampaignList()
		{
			CampaignMode = true;

			var campaigns = MissionController.Instance.Campaigns;

			TransformHelper.DestroyAllChildren(missionListPanel.transform, true);

			// The name prefix counts down from 999, so every button name is distinct, including
			// the several "_AnyButton" entries, and earlier buttons get larger prefixes.
			int depth = 999;

			foreach (CampaignData campaign in campaigns.Values)
			{
				if (!campaign.Multiplayer)
				{
					continue;
				}

				var isUnlocked = MissionController.Instance.IsCampaignUnlocked(campaign.CampaignKey);
				var isDownloaded = MissionController.Instance.IsCampaignDownloaded(campaign.CampaignKey);

				MenuButton button = NGUITools.AddChild(missionListPanel.gameObject, missionButtonPrefab).GetComponent<MenuButton>();
				SetCampaignButtonInfo(button, depth + "_" + campaign.CampaignKey, campaign.LocalizedCampaignName.ToUpper(), campaign.CampaignKey, isUnlocked, isDownloaded);

				depth--;
			}

			if (VersusMode)
			{
				// add random match button
				MenuButton randomButton = NGUITools.AddChild(missionListPanel.gameObject, missionButtonPrefab).GetComponent<MenuButton>();

				// "?1" marks the single random choice in versus mode. OnCampaignButtonClicked
				// treats any "?" parameter as a random request.
				SetCampaignButtonInfo(randomButton, depth + "_AnyButton", Localizer.GetText("MENU_TEXT_CAMPAIGN_SELECT_CAMPAIGN_RANDOMMISSION"), "?1", true, true);

				depth--;

			}
			else
			{
				// Coop offers random choices "?1" and "?2", or also "?3" when three-squad
				// multiplayer is available.
				int maxRand = 2;

				if (MissionController.Instance.HasMultiplayerSquads3())
				{
					maxRand = 3;
				}

				for (int i = 1; i <= maxRand; i++)
				{
					// add random match button
					MenuButton randomButton = NGUITools.AddChild(missionListPanel.gameObject, missionButtonPrefab).GetComponent<MenuButton>();

					// The format argument is i + 1, so for example "?1" is labelled with 2 and
					// "?3" with 4.
					SetCampaignButtonInfo(randomButton, depth + "_AnyButton", String.Format(Localizer.GetText("MENU_BUTTON_MP_MISSION_RANDOM_COOP"), i + 1), "?" + i, true, true);

					depth--;
				}
			}

			// Campaign rows use a cell height of 50 and mission rows use 40. repositionNow asks
			// the grid to lay out the new children.
			missionListPanel.cellHeight = 50;
			missionListPanel.repositionNow = true;
		}

		void SetLevelButtonInfo(MenuButton button,
			string name, string text, string parameter)
		{
			button.name = name;
			button.Text = text;
			button.onReleasedEventHandler.Parameter = parameter;
			button.onReleasedEventHandler.Target = gameObject;
			button.onReleasedEventHandler.IncludeParameter = true;
			button.onReleasedEventHandler.FunctionName = "OnMissionButtonClicked";
		}

		void UpdateMissionList(string campaignKey)
		{
			CampaignMode = false;

			var campaign = MissionController.Instance.GetCampaign(campaignKey);
			var missions = campaign.Missions;

			TransformHelper.DestroyAllChildren(missionListPanel.transform, true);

			int depth = 999;

			foreach (MissionData mission in missions.Values)
			{
				if (!mission.Multiplayer)
				{
					continue;
				}

				// Versus lists every multiplayer mission, while coop lists only missions flagged
				// Coop.
				if (!VersusMode && !mission.Coop)
				{
					continue;
				}

				MenuButton button = NGUITools.AddChild(missionListPanel.gameObject, missionButtonPrefab).GetComponent<MenuButton>();
				SetLevelButtonInfo(button, string.Concat(depth, "_", mission.MissionKey), mission.LocalizedName.ToUpper(), mission.MissionKey);

				depth--;
			}

			missionListPanel.cellHeight = 40;
			missionListPanel.repositionNow = true;
		}

		public void Reset()
		{
			UpdateCampaignList();
		}

		void OnCampaignButtonClicked(ForwardEvent.SenderParameters parameters)
		{
			// A "?" parameter goes straight to MissionSelect. Any other parameter is a campaign
			// key: an unlocked campaign opens its mission list, and a locked one opens the DLC
			// overlay.
			if (parameters.Parameter.StartsWith("?", StringComparison.InvariantCulture))
			{
				MissionSelect(parameters.Parameter);
				return;
			}

			if (MissionController.Instance.IsCampaignUnlocked(parameters.Parameter))
			{
				UpdateMissionList(parameters.Parameter);
				return;
			}
			else
			{
				var campaign = MissionController.Instance.GetCampaign(parameters.Parameter);
				// A DlcId of 0 means the campaign has no DLC to offer, so the error is logged and
				// nothing opens.
				if (campaign.DlcId == 0)
				{
					Debug.LogError("Steam DLC id is not specified for campaign: " + campaign.CampaignId);
					return;
				}

				Game.Model.DLC.DLCSystem.Instance.CallDLCOverlay(campaign.DlcId);
			}
		}

		void OnMissionButtonClicked(ForwardEvent.SenderParameters parameters)
		{
			MissionSelect(parameters.Parameter);
		}

		void OnButtonClicked(MonoBehaviour sender)
		{
			Debug.LW(sender);
		}
	}
}
