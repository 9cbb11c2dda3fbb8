/*
 * Drives a two-level reference browser. The first level is a grid of categories (LibrariumType),
 * and choosing one shows a grid of its entries (LibrariumItem); opening an entry shows its prefab
 * in a side panel. Data comes from LibrariumLoader, each generated button is named with its
 * record's Id, and the click handlers look the record up again by that name. OnEnable resets the
 * screen to the category list, a category click swaps in its entries and opens the first one, and
 * Back or Escape steps up one level or leaves the screen.
 */
using System.Collections.Generic;

using UnityEngine;


namespace EvteLio.SpaceHulk.GUI
{
	/// <summary>
	/// Category record. LibrariumLoader uses its Id as the key to find both the type and its items.
	/// </summary>
	public struct LibrariumType : LibrariumBase
	{
		public LibrariumType(string id, string nameKey, string titleKey, string hintKey)
		{
			Id = id;
			NameKey = nameKey;
			TitleKey = titleKey;
			HintKey = hintKey;
		}

		/// <summary>
		/// Id, use for selection
		/// </summary>	
		public string Id { get; private set; }

		/// <summary>
		/// Localization string-key for name
		/// </summary>
		public string NameKey { get; private set; }

		/// <summary>
		/// Localization string-key for title
		/// </summary>
		public string TitleKey { get; private set; }

		/// <summary>
		/// Localization string-key for a hint on a little screen.
		/// </summary>
		public string HintKey { get; private set; }
	}

	/// <summary>
	/// Entry record, linked to its category through librariumTypeId. The prefab field is the name
	/// passed to LibrariumLoader.InstantiatePrefab when the entry is opened.
	/// </summary>
	public struct LibrariumItem : LibrariumBase
	{
		public LibrariumItem(string id, string librariumTypeId, string nameKey, string titleKey, string hintKey, string prefab)
		{
			Id = id;
			this.librariumTypeId = librariumTypeId;
			NameKey = nameKey;
			TitleKey = titleKey;
			HintKey = hintKey;
			this.prefab = prefab;
		}

		/// <summary>
		/// Parent id
		/// </summary>
		public readonly string librariumTypeId;

		/// <summary>
		/// Id, use for selection
		/// </summary>	
		public string Id { get; private set; }

		/// <summary>
		/// Localization string-key for name
		/// </summary>
		public string NameKey { get; private set; }

		/// <summary>
		/// Localization string-key for title
		/// </summary>
		public string TitleKey { get; private set; }

		/// <summary>
		/// Localization string-key for a hint on a little screen.
		/// </summary>
		public string HintKey { get; private set; }

		/// <summary>
		/// Prefab name to load
		/// </summary>
		public readonly string prefab;
	}

	public class LibrariumScreen : GUIScreen
	{
		[SerializeField]
		private GameObject manualScreen;

		[SerializeField]
		private GameObject backButton;

		[SerializeField]
		private MenuButton buttonPrefab;

		[SerializeField]
		private UIScrollView buttonsScrollView;

		[SerializeField]
		private UIGrid buttonsGrid;

		[SerializeField]
		private UILabel mainHeading;

		[SerializeField]
		private UILabel subHeading;

		[SerializeField]
		private GameObject subContent;

		[SerializeField]
		private UIPanel leftPanel;

		[SerializeField]
		private UIPanel rightPanel;

		/// <summary>
		/// The main views hold the category level and the sub views the entry level. Both grid
		/// views wrap the same buttonsGrid.
		/// </summary>
		private PanelButtonsView mainPanelView;
		private PanelButtonsView subPanelView;
		private GridButtonsView mainGridView;
		private GridButtonsView subGridView;

		/// <summary>
		/// The right panel's starting placement, captured in OnAwake and restored on every OnEnable
		/// so the screen always opens in its starting layout.
		/// </summary>
		private Vector3 rightPanelLocalPosition;
		private Quaternion rightPanelLocalRotation;

		protected override void OnAwake()
		{
			rightPanelLocalPosition = rightPanel.transform.localPosition;
			rightPanelLocalRotation = rightPanel.transform.localRotation;

			mainGridView = new GridButtonsView(buttonsGrid);
			subGridView = new GridButtonsView(buttonsGrid);
			mainPanelView = new PanelButtonsView(false);
			subPanelView = new PanelButtonsView(true);
		}

		private void Update()
		{
			// Escape is ignored while the screen is transitioning or hidden, and only the fully
			// shown state acts on it.
			if (State == ScreenStates.In)
			{
				if (Input.GetKeyDown(KeyCode.Escape)) // esc
				{
					OnBackButtonPressed();
				}
			}
		}

		/// <summary>
		/// Rebuilds a grid from scratch. Each button's name is set to the record Id because the
		/// handler named by functionName finds the record from sender.name. The button text is the
		/// localized NameKey.
		/// </summary>
		private void LoadGrid<T>(GridButtonsView gridView, List<T> items, string functionName) where T : LibrariumBase
		{
			gridView.Clear();

			foreach (T item in items)
			{
				MenuButton button = gridView.AddButton(buttonPrefab);
				button.name = item.Id;
				button.Text = Localizer.GetText(item.NameKey);
				button.onReleasedEventHandler.Target = gameObject;
				button.onReleasedEventHandler.FunctionName = functionName;
				button.onReleasedEventHandler.IncludeParameter = false;

				LocalizeMenuButton localizeMenuButton = button.GetComponent<LocalizeMenuButton>();
				// Disable the localize script on our button instances. I don't want it to change the text if the application's language changes..
				if (localizeMenuButton != null && localizeMenuButton.enabled)
				{
					localizeMenuButton.enabled = false;
				}
			}

			// Called after all buttons are added so the grid lays them out once.
			gridView.Reposition();
		}

		/// <summary>
		/// Each time the screen is enabled it returns to the category level, clearing any panels
		/// and entry buttons left from the last visit.
		/// </summary>
		private void OnEnable()
		{
			rightPanel.transform.localPosition = rightPanelLocalPosition;
			rightPanel.transform.localRotation = rightPanelLocalRotation;
			leftPanel.gameObject.SetActive(true);
			backButton.SetActive(true);
			manualScreen.SetActive(true);
			mainHeading.text = Localizer.GetText("MENU_BUTTON_LIB_MANUAL");

			mainPanelView.Clear();
			subPanelView.Clear();
			subGridView.Clear();

			LoadGrid(mainGridView, LibrariumLoader.Instance.GetTypes(), "OnButtonClicked");
		}

		private void OnButtonClicked(MonoBehaviour sender)
		{
			MenuButton button = sender.GetComponent<MenuButton>();
			if (button == null)
				return;

			// The category grid is hidden rather than cleared, so Back can show it again without
			// reloading.
			mainPanelView.Switch(manualScreen, null);
			mainGridView.SetActive(false);

			LibrariumType type = LibrariumLoader.Instance.GetType(sender.name);
			mainHeading.text = Localizer.GetText(type.TitleKey);

			LoadGrid(subGridView, LibrariumLoader.Instance.GetItems(sender.name), "OnSubButtonClicked");

			// Opens the first entry straight away, so after choosing a category that has entries
			// the side panel is not left empty.
			GameObject firstButton = subGridView.GetFirstButton();
			if (firstButton != null)
			{
				OnSubButtonClicked(firstButton.GetComponent<MenuButton>());
			}
		}

		private void OnSubButtonClicked(MonoBehaviour sender)
		{
			MenuButton button = sender.GetComponent<MenuButton>();
			if (button == null)
				return;

			LibrariumItem item = LibrariumLoader.Instance.GetItem(sender.name);

			// The instance is parented under subContent. The prefab root must carry a UIPanel, or
			// the depth assignment below throws.
			GameObject prefabInstance = LibrariumLoader.InstantiatePrefab(item.prefab, subContent.transform);

			subHeading.text = Localizer.GetText(item.TitleKey);

			// Set depth here just to be safe.
			GameObject objectToShow = prefabInstance;
			objectToShow.GetComponent<UIPanel>().depth = 20;

			subPanelView.Switch(objectToShow, button);
		}

		private void OnBackButtonPressed()
		{
			// subGridView.Active marks the entry level. From there Back first returns to the
			// category list, and only from the category list does it leave the screen through
			// GUIScreenManager.
			if (subGridView.Active)
			{
				subGridView.Clear();
				mainGridView.SetActive(true);
				mainPanelView.Clear();
				subPanelView.Clear();
				mainHeading.text = Localizer.GetText("MENU_BUTTON_LIB_MANUAL");
			}
			else
			{
				mainGridView.Clear();
				GUIScreenManager.Instance.GotoPreviousState();
			}
		}

		private void OnDisable()
		{
		}

		protected override void OnTransitionInFinishHandler()
		{
			transform.localScale = Vector3.one;
		}
	}
}
