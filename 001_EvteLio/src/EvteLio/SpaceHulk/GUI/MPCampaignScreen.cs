using UnityEngine;
using EvteLio.Helpers;

namespace EvteLio.SpaceHulk.GUI
{
	/// <summary>
	/// Allows to select a mission in multiplayer mode
	/// </summary>
	public class MPCampaignScreen : GUIScreen
	{
		/// <summary>
		/// Shows the current multiplayer mode (friend, random, hotseat).
		/// </summary>
		[SerializeField]
		private UILabel gameModeLabel;

		/// <summary>
		/// Supplies the multiplayer mode shown in the label.
		/// </summary>
		[SerializeField]
		private CampaignScreen campaignScreen;

		/// <summary>
		/// Starts this instance.
		/// </summary>
		private void Start()
		{
		}

		public override void Show()
		{
			base.Show();
			// The label is set from the mode on every show. MPMode.None leaves the previous text.
			switch (campaignScreen.MPModeType)
			{
				case CampaignScreen.MPMode.Hotseat: gameModeLabel.text = Localizer.GetText("MENU_HINT_CAMPAIGN_MPCAMPAIGN_HOTSEAT");
					break;
				case CampaignScreen.MPMode.Friend: gameModeLabel.text = Localizer.GetText("MENU_HINT_CAMPAIGN_MPCAMPAIGN_VSFRIEND");
					break;
				case CampaignScreen.MPMode.Random: gameModeLabel.text = Localizer.GetText("MENU_HINT_CAMPAIGN_MPCAMPAIGN_VSRANDOM");
					break;
			}
		}

		#region Button Calls

		/// <summary>
		/// Called when [button clicked].
		/// </summary>
		/// <param name="sender">The sender.</param>
		private void OnButtonClicked(MonoBehaviour sender)
		{
			if (sender.name == "BackButton")
			{
				GUIScreenManager.Instance.GotoPreviousState();
			}
		}

        #endregion Button Calls
    }
}
