/*
 * Fills one row of the save-game list from a SaveSlot: the name, the short date and time, the
 * difficulty, the chapter banner and the progress of each campaign. SaveLoadGameMenu creates these
 * rows and calls SetSaveSlot. It then routes each row's button release to its own handler through
 * SetOnPressEvent.
 */
using EvteLio.Helpers;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
	public class SaveGameSlot : MonoBehaviour
	{
		#region Fields

		[SerializeField]
		private UILabel nameLabel;

		[SerializeField]
		private UILabel dateLabel;

		[SerializeField]
		private UILabel campaignNamesLabel;

		[SerializeField]
		private UILabel campaignProgressLabel;

		[SerializeField]
		private UILabel difficultyLabel;

		[SerializeField]
		private UISprite chapterSprite;

		#endregion

		#region Properties

		/// <summary>
		/// Looks the component up on every access rather than caching it.
		/// </summary>
		public MenuButton Menubutton { get{ return GetComponent<MenuButton>();}}

		public SaveSlot Slot { get; private set; }

		#endregion

		#region Methods

		public void SetSaveSlot(SaveSlot slot)
		{
			Slot = slot;

			this.nameLabel.text = slot.SlotName;
			// Produces "date - time" using the current culture's short formats.
			this.dateLabel.text = slot.Timestamp.ToShortDateString() + " - " + slot.Timestamp.ToShortTimeString();

			this.difficultyLabel.text = slot.GameDifficulty.ToString();

			this.chapterSprite.spriteName = PlayerUnit.GetChapterSprite(slot.Chapter);
			// These two banner sprites are drawn 50 wide; every other chapter banner is drawn 75
			// wide.
			if (chapterSprite.spriteName == "character_banner_imperialfists" || chapterSprite.spriteName == "character_banner_crimsonfists")
			{
				chapterSprite.width = 50;
			}
			else
			{
				chapterSprite.width = 75;
			}

			// Six fixed campaign titles, one per line, which pair line by line with the six
			// percentages built below, so both lists must keep the same order.
			campaignNamesLabel.text = Localizer.GetText("MENU_TEXT_CAMPAIGN_SELECT_SINOFDAMNATION_TITLE") + "\n" +
				Localizer.GetText("MENU_TEXT_CAMPAIGN_SELECT_FALLOFJOTUNHEIM_TITLE") + "\n" +
				Localizer.GetText("MENU_TEXT_CAMPAIGN_SELECT_OFMENANDHONOUR_TITLE") + "\n" +
				Localizer.GetText("MENU_TEXT_CAMPAIGN_SELECT_BORROWEDSHIELD_TITLE") + "\n" +
				Localizer.GetText("MENU_TEXT_CAMPAIGN_SELECT_ASHESTOASHES_TITLE") + "\n" +
				Localizer.GetText("MENU_TEXT_CAMPAIGN_SELECT_BRINGEROFSORROW_TITLE");

			campaignProgressLabel.text = slot.SodProgress + "%\n" + slot.FojProgress + "%\n" +
				slot.OmahProgress + "%\n" + slot.BSProgress + "%\n" + slot.ATAProgress + "%\n" +
				slot.BOSProgress + "%";

		}

		/// <summary>
		/// Sets up "onPress"-call on the member MenuButton to given function and target game object. This is to avoid manually wiringing all of these on prefab.
		/// </summary>
		/// <param name="functionName"></param>
		/// <param name="target"></param>
		public void SetOnPressEvent(string functionName, GameObject target)
		{
			Menubutton.onReleasedEventHandler.FunctionName = functionName;
			Menubutton.onReleasedEventHandler.Target = target;
			// The row itself is passed as sender, which lets the receiving handler get this
			// SaveGameSlot from it.
			Menubutton.onReleasedEventHandler.Sender = gameObject;
		}

		#endregion
	}
}
