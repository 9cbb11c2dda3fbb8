/*
 * Shows the details of one existing multiplayer game as text and acts on its play and delete
 * buttons. ShowCurrentGame stores the game and builds the label, and OnButtonClicked works on that
 * stored game, so ShowCurrentGame must run first. Playing a mission that is not in the mission
 * list opens a popup whose callback reads shopCampaign to open the DLC overlay. Otherwise play
 * starts the briefing or joins the game, depending on the participant's state.
 */
using UnityEngine;
using System.Globalization;

using Sfs2X.Entities;

using dk.evtelio.sh.data;

using GarroTix.NetworkedCombatSystem;

using EvteLio.SpaceHulk.Multiplayer;

using Game.Model.DLC;

namespace EvteLio.SpaceHulk.GUI
{
	public class CurrentGameInfoPanel : MonoBehaviour
	{
		[SerializeField]
		private	UILabel		label;
		
		private GameData	gameData;
		
		/// <summary>
		/// Set by the owner; the button handlers use it for the briefing, joining and resetting the
		/// middle panel.
		/// </summary>
		public LobbyScreen	LobbyScreen	{ private get; set; }
		
		private string LocalizedFaction( UnitFaction unitFaction)
		{
			return unitFaction == UnitFaction.Faction1 ? Localizer.GetText( "MENU_TEXT_MP_SLOT_TERMINATORS") : Localizer.GetText( "MENU_TEXT_MP_SLOT_GENESTEALERS");
		}
		
		private string LocalizeCoop( bool coop)
		{
			return coop ? Localizer.GetText( "MENU_LIST_MP_NEWGAME_COOP") : Localizer.GetText( "MENU_LIST_MP_NEWGAME_VERSUS");
		}
		
		private	string SelectString( bool first, string firstStr, string secondStr)
		{
			return first ? firstStr : secondStr;
		}
		
		private	UnitFaction OppositeFaction( UnitFaction faction)
		{
			return faction == UnitFaction.Faction1 ? UnitFaction.Faction2 : UnitFaction.Faction1;
		}
		
		/// <summary>
		/// Lowers the text first because ToTitleCase leaves all-caps words as they are; "GAME MODE"
		/// becomes "Game Mode".
		/// </summary>
		private string Capitalize( string text)
		{
			return CultureInfo.InvariantCulture.TextInfo.ToTitleCase( text.ToLower( CultureInfo.InvariantCulture));
		}
		
		public void ShowCurrentGame( GameData gameData)
		{
			// The label is cleared and the game stored before the null check, so a null game
			// blanks the panel.
			label.text		= string.Empty;
			this.gameData	= gameData;
			if( gameData == null)		return;
			
			label.text = Localizer.GetText( "MENU_TEXT_MP_SLOT_MISSION") + ": " + gameData.Mission + "\n";
			label.text += Capitalize( Localizer.GetText( "MENU_TEXT_MP_INFOMODE")) + " " + LocalizeCoop( gameData.Coop) + "\n" + "\n";
			
			string myName = Localizer.GetText( "MENU_TEXT_MP_SLOT_YOU");
			if( gameData.Coop)
			{
				label.text += Localizer.GetText( "MENU_TEXT_MP_SLOT_FACTION") + ": " + LocalizedFaction( gameData.GetMyParticipant().Faction) + "\n";
				
				// In co-op, the first participant counts as the turn player when no current turn
				// player is set; the local user is shown by the localized "you" text.
				PlayerData	currentTurnPlayer	= gameData.CurrentTurnPlayer != null ? gameData.CurrentTurnPlayer : gameData.Participants[0] as PlayerData;
				UnitFaction	turnFaction			= currentTurnPlayer.Faction;
				string		turnPlayerName		= currentTurnPlayer.Id == gameData.GetMyParticipant().Id ? myName : currentTurnPlayer.NickName;
				label.text += Localizer.GetText( "MENU_TEXT_MP_SLOT_CURRENTTURN") + ": " + LocalizedFaction( turnFaction) + " (" + turnPlayerName + ")\n";
			}
			else
			{
				string enemyName			= gameData.GetOtherParticipant().NickName;
				UnitFaction	myFaction		= gameData.GetMyParticipant().Faction;
				// In versus, the turn faction is the opposite of the local user's faction when the
				// other participant holds the turn, and the local user's faction otherwise.
				UnitFaction	turnFaction		= gameData.CurrentTurnPlayer == gameData.GetOtherParticipant() ? OppositeFaction( myFaction) : myFaction;
				// Faction1 is shown as the terminators, matching LocalizedFaction.
				label.text += Localizer.GetText( "MENU_TEXT_MP_SLOT_TERMINATORS") + ": " + (myFaction == UnitFaction.Faction1 ? myName : enemyName) + "\n";
				label.text += Localizer.GetText( "MENU_TEXT_MP_SLOT_GENESTEALERS") + ": " + (myFaction != UnitFaction.Faction1 ? myName : enemyName) + "\n";
				label.text += Localizer.GetText( "MENU_TEXT_MP_SLOT_CURRENTTURN") + ": " + LocalizedFaction( turnFaction) + "\n";
			}
			
			label.text += "\n" + Localizer.GetText( "MENU_TEXT_MP_SLOT_AUTOREVOKETIME") + ": " + LobbyManagerUtils.ConvertRevokeTime( gameData.AutoRevokeMinutes) + "\n";

			label.text += "\n" + Localizer.GetText( "MENU_TEXT_MP_SLOT_LASTACTIVITY") + ": " + gameData.Timestamp.ToShortTimeString() + " " + gameData.Timestamp.ToShortDateString();
		}

		/// <summary>
		/// Set just before the not-downloaded popup opens and read by its finish callback.
		/// </summary>
		private CampaignData shopCampaign;
		
		private void OnCampaignNotDownloadedPopupFinish()
		{
			// A DlcId of 0 is logged and no overlay opens.
			if( shopCampaign.DlcId == 0)
			{
				Debug.LogError( "Steam DLC id is not specified for campaign: " + shopCampaign.CampaignId);
				return;
			}
			DLCSystem.Instance.CallDLCOverlay( shopCampaign.DlcId);
		}

		public void OnButtonClicked( MonoBehaviour sender)
		{
			if( sender == null)		return;
			
			if( sender.name == "PlaySelectedSlotButton")
			{
				// A mission missing from the list offers its campaign. A participant not yet
				// touched goes to the briefing; otherwise the game is joined.
				if( !MultiplayerMenuManager.Instance.CheckMissionInList( gameData.Mission))
				{
					MissionData mission = MissionController.Instance.GetMission( gameData.Mission);
					shopCampaign = mission.Campaign;
					MultiplayerMenuManager.Instance.ShowCampaignNotDownloadedMessage( OnCampaignNotDownloadedPopupFinish, shopCampaign.LocalizedCampaignName);
				}
				else if( !gameData.GetMyParticipant().Touched)
				{
					LobbyScreen.StartMPBriefing( gameData);
				}
				else
				{
					LobbyScreen.JoinMultiplayerGame( gameData);
				}
			}
			else if( sender.name == "DeleteSelectedSlotButton")
			{
				// Deletion is requested only in the start, active or finished state, but the
				// middle panel is reset in every case.
				if( gameData.State == MultiplayerGameState.Start || gameData.State == MultiplayerGameState.Active || gameData.State == MultiplayerGameState.Finished)
				{
					LobbyManagerUtils.DeleteGame( gameData);
				}
				
				LobbyScreen.ResetMiddlePanel();
			}
		}
	}
}
