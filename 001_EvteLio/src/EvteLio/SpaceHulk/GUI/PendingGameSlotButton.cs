/*
 * Pending game slot button whose write-only properties fill its labels. The campaign and mission
 * names use the inherited label and subLabel, and SlotId and RoomId are stored for later use.
 */
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
	public class PendingGameSlotButton : MenuButton
	{
		[SerializeField]
		private UILabel playerNameLabel;

		[SerializeField]
		private UILabel modeLabel;

		[SerializeField]
		private UILabel playersLabel;

		public string CampaignName
		{
			set { label.text = value; }
		}

		public string MissionName
		{
			set { subLabel.text = value; }
		}

		public string PlayerName
		{
			set { playerNameLabel.text = value; }
		}

		public string GameMode
		{
			set { modeLabel.text = value; }
		}

		public string PlayerCount
		{
			set { playersLabel.text = value; }
		}

		public int SlotId { get; set; }

		public int RoomId { get; set; }
	}
}
