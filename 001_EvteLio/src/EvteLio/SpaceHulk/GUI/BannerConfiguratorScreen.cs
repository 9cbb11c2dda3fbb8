/*
 * Lets the player edit a personal banner by stepping through shapes and colours for nine banner
 * parts, holding each part's choice as integer indices in fields. On Show the string saved in
 * PlayerProfile is parsed into those fields. Each edit changes one field and calls
 * ApplyConfigurationToBanners, which rebuilds the string with GenerateConfigString and pushes it
 * to the preview banner. Category buttons set currentCategory, which NextShape, PrevShape,
 * ApplyColor and CalculateHiddenShapeButtons all read, so a category must be picked before shape
 * or colour clicks change anything. Save pushes the string to the slave banners, writes it to the
 * profile and saves the game; Back reloads the stored string and drops the edits.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using GarroTix.Core;
using Game.Model.DLC;
using Game.Model.Achievements;


namespace EvteLio.SpaceHulk.GUI {
	public class BannerConfiguratorScreen : GUIScreen
	{
		
		/// <summary>
		/// Part of the banner being edited. NONE is the value until a category button is clicked,
		/// and no switch here has a case for it, so shape and colour clicks then change no index.
		/// </summary>
		private enum SelectedCategory
		{
			NONE,
			POLE,
			BACKGROUND,
			TOP,
			MAIN_PATTERN,
			MAIN,
			BORDER,
			LOWER_LEFT,
			LOWER_CENTER,
			LOWER_RIGHT
		}
		
		/// <summary>
		/// Grid size of one texture atlas per part. For atlas-based parts the shape index runs
		/// across all atlases, so atlas = shapeIdx / (rows * columns); with the lower parts' 6 x 6
		/// grid, shape index 40 lies in atlas 1. Border and top have a single grid, so their
		/// indices stop at rows * columns - 1, which is 15 and 7.
		/// </summary>
		private int backgroundNumColumns = 2;
		private int backgroundNumRows = 1;
		private int lowerNumColumns = 6;
		private int lowerNumRows = 6;
		private int mainPatternNumColumns = 3;
		private int mainPatternNumRows = 2;
		private int mainNumColumns = 3;
		private int mainNumRows = 2;
		private int topNumColumns = 2;
		private int topNumRows = 4;
		private int borderNumColumns = 2;
		private int borderNumRows = 8;
		
		/// <summary>
		/// Working copy of the configuration string. Show replaces it with the profile's value
		/// before parsing, and GenerateConfigString rewrites it from the index fields on every
		/// edit.
		/// </summary>
		private string personalBannerConfig = "0_0-0-0_0-0_0-0-0_0-0_0_0-0_0-0-0_0-0-0_0-0-0";
		
		[SerializeField]
		private GUIScreen mainMenuScreen;
		[SerializeField]
		private GameObject colorPanel;
		[SerializeField]
		private GameObject shapePanel;
		
		/// <summary>
		/// Preview banner that gets every intermediate configuration. It also supplies the colour
		/// list and the per-part texture and pole counts used for wrapping and for hiding the
		/// arrows.
		/// </summary>
		[SerializeField]
		private PersonalBannerConfigurator banner;
		
		[SerializeField]
		private List<GameObject> colorButtons;
		[SerializeField]
		private GameObject prevShapeButton;
		[SerializeField]
		private GameObject nextShapeButton;
		
		/// <summary>
		/// Extra banners that only get the configuration when it is saved. They are hidden while
		/// this screen shows if HideSlaveBannersWhenShown is set.
		/// </summary>
		[SerializeField]
		private List<PersonalBannerConfigurator> slaveBanners;
		
		/// <summary>
		/// When true, every category button is made Active, and true is passed to each of the
		/// banner's count getters in place of the PersonalBannerUnlocks checks.
		/// </summary>
		[SerializeField]
		private bool UnlockAll = false;
		
		[SerializeField]
		private bool HideSlaveBannersWhenShown = false;
		
		/// <summary>
		/// Category buttons found by child path on the first Show; UpdateMenuButtonStates needs all
		/// nine assigned.
		/// </summary>
		private MenuButton backgroundButton;
		private MenuButton bordersButton;
		private MenuButton poleButton;
		private MenuButton lowerLeftButton;
		private MenuButton lowerCenterButton;
		private MenuButton lowerRightButton;
		private MenuButton mainButton;
		private MenuButton mainPatternButton;
		private MenuButton topImageButton;
		
		private GUIScreen currentScreen;
		/// <summary>
		/// Category button now in Selected state; it goes back to Active when another one is picked
		/// or the screen hides.
		/// </summary>
		private MenuButton currentSelectedButton;
		
		/// <summary>
		/// Chosen index per part. Each group mirrors one '_'-separated segment of the configuration
		/// string, in the order atlas-shape-colour where that part has them.
		/// </summary>
		private int poleShapeIdx;
		
		private int backgroundAtlasIdx;
		private int backgroundShapeIdx;
		private int backgroundColorIdx;
		
		private int topShapeIdx;
		private int topColorIdx;
		
		private int mainPatternAtlasIdx;
		private int mainPatternShapeIdx;
		private int mainPatternColorIdx;
		
		private int mainAtlasIdx;
		private int mainShapeIdx;
		
		private int borderShapeIdx;
		private int borderColorIdx;
		
		private int lowerLeftAtlasIdx;
		private int lowerLeftShapeIdx;
		private int lowerLeftColorIdx;
		
		private int lowerCenterAtlasIdx;
		private int lowerCenterShapeIdx;
		private int lowerCenterColorIdx;
		
		private int lowerRightAtlasIdx;
		private int lowerRightShapeIdx;
		private int lowerRightColorIdx;
		
		private SelectedCategory currentCategory;
				
		
		public BannerConfiguratorScreen()
		{
			
		}
		
		protected override void OnAwake()
		{
			
		}
		
		public override void Show ()
		{
			base.Show();
			
			// Both editing panels start hidden until a category button is clicked.
			shapePanel.SetActive(false);
			colorPanel.SetActive(false);
			
			// Lookup runs once; backgroundButton being set stands for all nine references being
			// set.
			if(backgroundButton == null)
			{
				backgroundButton = transform.FindChild("LeftPanel/BackgroundsButton").GetComponent<MenuButton>();
				bordersButton = transform.FindChild("LeftPanel/BorderButton").GetComponent<MenuButton>();
				poleButton = transform.FindChild("LeftPanel/GuidonsButton").GetComponent<MenuButton>();
				lowerLeftButton = transform.FindChild("LeftPanel/LowerLeftImagesButton").GetComponent<MenuButton>();
				lowerCenterButton = transform.FindChild("LeftPanel/LowerMiddleImagesButton").GetComponent<MenuButton>();
				lowerRightButton = transform.FindChild("LeftPanel/LowerRightImagesButton").GetComponent<MenuButton>();
				mainButton = transform.FindChild("LeftPanel/MainImagesButton").GetComponent<MenuButton>();
				mainPatternButton = transform.FindChild("LeftPanel/MainPatternImagesButton").GetComponent<MenuButton>();
				topImageButton = transform.FindChild("LeftPanel/TopImagesButton").GetComponent<MenuButton>();
			}
			// Must come after the lookup, since it writes State on all nine buttons.
			UpdateMenuButtonStates();

            // Lowest pole index is 0 when the preorder pack is in use and 1 otherwise. NextShape,
            // PrevShape and CalculateHiddenShapeButtons apply the same floor.
            if (Game.Model.DLC.DLCSystem.Instance.IsUsed(Game.Model.DLC.PreorderPack.ID))
            {
                poleShapeIdx = 0;
            }
            else
            {
                poleShapeIdx = 1;
            }
			// Parsing must come before the apply step. ApplyConfigurationToBanners rebuilds the
			// string from the fields, so fields that were not parsed would replace the stored
			// banner in the preview.
			personalBannerConfig = PlayerProfile.Instance.PersonalBannerConfig;
			ParseConfiguration();
			ApplyConfigurationToBanners();
			InitializeColorButtons();
			// currentCategory keeps its value from the last visit, so the arrows are re-evaluated
			// for it; for NONE nothing changes.
			CalculateHiddenShapeButtons(currentCategory);
		}
		
		private void SaveBannerConfig()
		{
			// Slaves get the working string only here, not on every edit.
			foreach (PersonalBannerConfigurator slave in slaveBanners)
			{
				slave.SetConfiguration(personalBannerConfig, false);
			}
			
			PersistConfiguration();

            // The literal is what GenerateConfigString gives with pole index 1 and every other
            // index 0. The customisation message is sent only when the stored string differs from
            // it.
            if (PlayerProfile.Instance.PersonalBannerConfig != "1_0-0-0_0-0_0-0-0_0-0_0-0_0-0-0_0-0-0_0-0-0") //check some default banner options for achievement banner customization
            {
                AchievementsHelper.SendCustomizeBannerMessage();
            }
		}
		
		private void InitializeColorButtons()
		{
			// Button i gets colour i from banner.colors as its sample tint. Buttons at or past
			// GetColorCount are turned off, and buttons below the count are not turned back on
			// here. colorButtons needs at least as many entries as banner.colors, or the indexer
			// throws.
			int counter = 0;
			foreach (Color color in banner.colors)
			{
				GameObject colorButton = colorButtons[counter];
				colorButton.transform.FindChild("colorSample").gameObject.GetComponent<UISprite>().color = color;
				if(counter >= banner.GetColorCount(UnlockAll))
				{
					colorButton.SetActive(false);
				}
				counter ++;
			}
		}
		
		private void UpdateMenuButtonStates()
		{
			// UnlockAll overrides the unlock checks. Otherwise each button is Active only if its
			// category is unlocked in PersonalBannerUnlocks, and Inactive if not.
			if(UnlockAll)
			{
				backgroundButton.State = MenuButton.ButtonState.Active;
				bordersButton.State = MenuButton.ButtonState.Active;
				poleButton.State = MenuButton.ButtonState.Active;
				lowerLeftButton.State = MenuButton.ButtonState.Active;
				lowerCenterButton.State = MenuButton.ButtonState.Active;
				lowerRightButton.State = MenuButton.ButtonState.Active;
				mainButton.State = MenuButton.ButtonState.Active;
				mainPatternButton.State = MenuButton.ButtonState.Active;
				topImageButton.State = MenuButton.ButtonState.Active;
			}
			else
			{
				backgroundButton.State = PersonalBannerUnlocks.Instance.IsUnlocked(PersonalBannerUnlocks.BannerUnlockCategory.BACKGROUND) ? MenuButton.ButtonState.Active : MenuButton.ButtonState.Inactive;	
				bordersButton.State = PersonalBannerUnlocks.Instance.IsUnlocked(PersonalBannerUnlocks.BannerUnlockCategory.BORDER) ? MenuButton.ButtonState.Active : MenuButton.ButtonState.Inactive;	
				poleButton.State = PersonalBannerUnlocks.Instance.IsUnlocked(PersonalBannerUnlocks.BannerUnlockCategory.POLE) ? MenuButton.ButtonState.Active : MenuButton.ButtonState.Inactive;	
				lowerLeftButton.State = PersonalBannerUnlocks.Instance.IsUnlocked(PersonalBannerUnlocks.BannerUnlockCategory.LOWER_LEFT) ? MenuButton.ButtonState.Active : MenuButton.ButtonState.Inactive;
				lowerCenterButton.State = PersonalBannerUnlocks.Instance.IsUnlocked(PersonalBannerUnlocks.BannerUnlockCategory.LOWER_CENTER) ? MenuButton.ButtonState.Active : MenuButton.ButtonState.Inactive;
				lowerRightButton.State = PersonalBannerUnlocks.Instance.IsUnlocked(PersonalBannerUnlocks.BannerUnlockCategory.LOWER_RIGHT) ? MenuButton.ButtonState.Active : MenuButton.ButtonState.Inactive;
				mainButton.State = PersonalBannerUnlocks.Instance.IsUnlocked(PersonalBannerUnlocks.BannerUnlockCategory.MAIN) ? MenuButton.ButtonState.Active : MenuButton.ButtonState.Inactive;
				mainPatternButton.State = PersonalBannerUnlocks.Instance.IsUnlocked(PersonalBannerUnlocks.BannerUnlockCategory.MAIN_PATTERN) ? MenuButton.ButtonState.Active : MenuButton.ButtonState.Inactive;
				topImageButton.State = PersonalBannerUnlocks.Instance.IsUnlocked(PersonalBannerUnlocks.BannerUnlockCategory.TOP) ? MenuButton.ButtonState.Active : MenuButton.ButtonState.Inactive;
			}
		}
		
		private void ApplyConfigurationToBanners()
		{
			// Regenerates the string from the index fields and applies it to the preview banner
			// only.
			personalBannerConfig = GenerateConfigString();
			banner.SetConfiguration(personalBannerConfig, false);
		}
		
		private void SwitchSelectedButton(MenuButton newButton)
		{
			// Returns the last selected button to Active and marks the new one Selected; newButton
			// must not be null.
			if(currentSelectedButton != null)
			{
				currentSelectedButton.State = MenuButton.ButtonState.Active;
			}
			
			currentSelectedButton = newButton;
			
			currentSelectedButton.State = MenuButton.ButtonState.Selected;
		}
		
		private void ApplyColor(int selectedColorIdx, SelectedCategory category)
		{
			// Stores the colour index for the current part, then refreshes the preview. POLE and
			// MAIN have no colour field, so for them only the refresh happens; OnButtonClicked
			// hides the colour panel for those two.
			switch (category)
			{
				case SelectedCategory.BORDER :
				{
					borderColorIdx = selectedColorIdx;
					break;
				}
				case SelectedCategory.BACKGROUND :
				{
					backgroundColorIdx = selectedColorIdx;
					break;
				}
				case SelectedCategory.LOWER_LEFT :
				{
					lowerLeftColorIdx = selectedColorIdx;
					break;
				}
				case SelectedCategory.LOWER_CENTER :
				{
					lowerCenterColorIdx = selectedColorIdx;
					break;
				}
				case SelectedCategory.LOWER_RIGHT :
				{
					lowerRightColorIdx = selectedColorIdx;
					break;
				}
				case SelectedCategory.TOP :
				{
					topColorIdx = selectedColorIdx;
					break;
				}
				case SelectedCategory.MAIN_PATTERN:
				{
					mainPatternColorIdx = selectedColorIdx;
					break;
				}
			}
			
			ApplyConfigurationToBanners();
		}
		
		private void CalculateHiddenShapeButtons(SelectedCategory category)
		{
			// Shows or hides the arrow buttons so the player cannot step past either end of the
			// current part's range, though NextShape and PrevShape wrap if called there. The upper
			// end is count - 1: for background it is textures * 1 * 2 - 1, so with 3 background
			// textures the next arrow hides at index 5.
			switch (category)
			{
				case SelectedCategory.POLE:
				{
					// The next arrow hides at the last pole, GetPoleCount - 1.
					if(poleShapeIdx >= banner.GetPoleCount(UnlockAll) - 1)
					{
						nextShapeButton.SetActive(false);
					}
					else
					{
						nextShapeButton.SetActive(true);
					}
					// Lower bound matches the one set in Show: 0 with the preorder pack, otherwise
					// 1.
					if(DLCSystem.Instance.IsUsed(PreorderPack.ID))
                    {
						if(poleShapeIdx == 0)
						{
							prevShapeButton.SetActive(false);
						}
						else
						{
							prevShapeButton.SetActive(true);
						}
                    }
                    else
                    {
						if(poleShapeIdx == 1)
						{
							prevShapeButton.SetActive(false);
						}
						else
						{
							prevShapeButton.SetActive(true);
						}
					}
					break;
				}
				case SelectedCategory.BACKGROUND:
				{
					if(backgroundShapeIdx >= banner.GetBackgroundTexturesCount(UnlockAll) * backgroundNumRows * backgroundNumColumns - 1)
					{
						nextShapeButton.SetActive(false);
					}
					else
					{
						nextShapeButton.SetActive(true);
					}
					if(backgroundShapeIdx == 0)
					{
						prevShapeButton.SetActive(false);
					}
					else
					{
						prevShapeButton.SetActive(true);
					}
					break;
				}
				case SelectedCategory.BORDER:
				{
					// Border has a fixed range of 2 * 8 = 16 shapes, whatever the banner's texture
					// counts.
					if(borderShapeIdx >= borderNumRows * borderNumColumns - 1)
					{
						nextShapeButton.SetActive(false);
					}
					else
					{
						nextShapeButton.SetActive(true);
					}
					if(borderShapeIdx == 0)
					{
						prevShapeButton.SetActive(false);
					}
					else
					{
						prevShapeButton.SetActive(true);
					}
					break;
				}
				case SelectedCategory.LOWER_CENTER:
				{
					if(lowerCenterShapeIdx >= banner.GetLowerCenterTexturesCount(UnlockAll) * lowerNumRows * lowerNumColumns - 1)
					{
						nextShapeButton.SetActive(false);
					}
					else
					{
						nextShapeButton.SetActive(true);
					}
					if(lowerCenterShapeIdx == 0)
					{
						prevShapeButton.SetActive(false);
					}
					else
					{
						prevShapeButton.SetActive(true);
					}
					break;
				}
				case SelectedCategory.LOWER_LEFT:
				{
					if(lowerLeftShapeIdx >= banner.GetLowerLeftTexturesCount(UnlockAll) * lowerNumRows * lowerNumColumns - 1)
					{
						nextShapeButton.SetActive(false);
					}
					else
					{
						nextShapeButton.SetActive(true);
					}
					if(lowerLeftShapeIdx == 0)
					{
						prevShapeButton.SetActive(false);
					}
					else
					{
						prevShapeButton.SetActive(true);
					}
					break;
				}
				case SelectedCategory.LOWER_RIGHT:
				{
					if(lowerRightShapeIdx >= banner.GetLowerRightTexturesCount(UnlockAll) * lowerNumRows * lowerNumColumns - 1)
					{
						nextShapeButton.SetActive(false);
					}
					else
					{
						nextShapeButton.SetActive(true);
					}
					if(lowerRightShapeIdx == 0)
					{
						prevShapeButton.SetActive(false);
					}
					else
					{
						prevShapeButton.SetActive(true);
					}
					break;
				}
				case SelectedCategory.MAIN_PATTERN:
				{
					if(mainPatternShapeIdx >= banner.GetMainPatternTexturesCount(UnlockAll) * mainPatternNumRows * mainPatternNumColumns - 1)
					{
						nextShapeButton.SetActive(false);
					}
					else
					{
						nextShapeButton.SetActive(true);
					}
					if(mainPatternShapeIdx == 0)
					{
						prevShapeButton.SetActive(false);
					}
					else
					{
						prevShapeButton.SetActive(true);
					}
					break;
				}
				case SelectedCategory.MAIN:
				{
					if(mainShapeIdx >= banner.GetMainTexturesCount(UnlockAll) * mainNumRows * mainNumColumns - 1)
					{
						nextShapeButton.SetActive(false);
					}
					else
					{
						nextShapeButton.SetActive(true);
					}
					if(mainShapeIdx == 0)
					{
						prevShapeButton.SetActive(false);
					}
					else
					{
						prevShapeButton.SetActive(true);
					}
					break;
				}
				case SelectedCategory.TOP:
				{
					// Top likewise has a fixed range of 2 * 4 = 8 shapes.
					if(topShapeIdx >= topNumRows * topNumColumns - 1)
					{
						nextShapeButton.SetActive(false);
					}
					else
					{
						nextShapeButton.SetActive(true);
					}
					if(topShapeIdx == 0)
					{
						prevShapeButton.SetActive(false);
					}
					else
					{
						prevShapeButton.SetActive(true);
					}
					break;
				}				
			}
		}
		
		private void NextShape(SelectedCategory category)
		{
			// Moves the current part's shape index forward and derives its atlas index. When the
			// atlas passes the banner's texture count the indices wrap to the first shape. The
			// preview is refreshed afterwards in every case.
			switch (category)
			{
				case SelectedCategory.POLE:
				{
					poleShapeIdx ++;
					// Past the last pole the index returns to the DLC-based floor of 0 or 1.
					if(poleShapeIdx >= banner.GetPoleCount(UnlockAll))
					{
						if(DLCSystem.Instance.IsUsed(PreorderPack.ID))
	                    {
							poleShapeIdx = 0;
	                    }
	                    else
	                    {
							poleShapeIdx = 1;
						}
					}
					break;
				}
				case SelectedCategory.BACKGROUND:
				{
					backgroundShapeIdx ++;
					// Integer division already floors here. With 2 shapes per atlas, index 4 gives
					// atlas 2, and if only 2 textures exist both indices reset to 0.
					backgroundAtlasIdx = Mathf.FloorToInt(backgroundShapeIdx / (backgroundNumRows * backgroundNumColumns));
					if(backgroundAtlasIdx >= banner.GetBackgroundTexturesCount(UnlockAll))
					{
						backgroundShapeIdx = 0;
						backgroundAtlasIdx = 0;
					}
					break;
				}
				case SelectedCategory.BORDER:
				{
					borderShapeIdx ++;
					// Border and top have no atlas index; they wrap only on rows * columns.
					if(borderShapeIdx >= borderNumRows * borderNumColumns)
					{
						borderShapeIdx = 0;
					}
					break;
				}
				case SelectedCategory.LOWER_CENTER:
				{
					lowerCenterShapeIdx ++;
					// 36 shapes per atlas, so index 36 moves to atlas 1.
					lowerCenterAtlasIdx = Mathf.FloorToInt(lowerCenterShapeIdx / (lowerNumRows * lowerNumColumns));
					if(lowerCenterAtlasIdx >= banner.GetLowerCenterTexturesCount(UnlockAll))
					{
						lowerCenterShapeIdx = 0;
						lowerCenterAtlasIdx = 0;
					}
					break;				
				}
				case SelectedCategory.LOWER_LEFT:
				{
					lowerLeftShapeIdx ++;
					lowerLeftAtlasIdx = Mathf.FloorToInt(lowerLeftShapeIdx / (lowerNumRows * lowerNumColumns));
					if(lowerLeftAtlasIdx >= banner.GetLowerLeftTexturesCount(UnlockAll))
					{
						lowerLeftShapeIdx = 0;
						lowerLeftAtlasIdx = 0;
					}
					break;
				}
				case SelectedCategory.LOWER_RIGHT:
				{
					lowerRightShapeIdx ++;
					lowerRightAtlasIdx = Mathf.FloorToInt(lowerRightShapeIdx / (lowerNumRows * lowerNumColumns));
					if(lowerRightAtlasIdx >= banner.GetLowerRightTexturesCount(UnlockAll))
					{
						lowerRightShapeIdx = 0;
						lowerRightAtlasIdx = 0;
					}
					break;
				}
				case SelectedCategory.MAIN_PATTERN:
				{
					mainPatternShapeIdx ++;
					mainPatternAtlasIdx = Mathf.FloorToInt(mainPatternShapeIdx / (mainPatternNumRows * mainPatternNumColumns));
					if(mainPatternAtlasIdx >= banner.GetMainPatternTexturesCount(UnlockAll))
					{
						mainPatternShapeIdx = 0;
						mainPatternAtlasIdx = 0;
					}
					break;
				}
				case SelectedCategory.MAIN:
				{
					mainShapeIdx ++;
					mainAtlasIdx = Mathf.FloorToInt(mainShapeIdx / (mainNumRows * mainNumColumns));
					if(mainAtlasIdx >= banner.GetMainTexturesCount(UnlockAll))
					{
						mainShapeIdx = 0;
						mainAtlasIdx = 0;
					}
					break;
				}
				case SelectedCategory.TOP:
				{
					topShapeIdx ++;
					if(topShapeIdx >= topNumRows * topNumColumns)
					{
						topShapeIdx = 0;
					}
					break;
				}				
			}
			ApplyConfigurationToBanners();
		}
		
		private void PrevShape(SelectedCategory category)
		{
			// Mirror of NextShape: moves back and wraps to the last shape of the last atlas.
			switch (category)
			{
				case SelectedCategory.POLE:
				{
					poleShapeIdx --;
					if(DLCSystem.Instance.IsUsed(PreorderPack.ID))
                    {
						// Below the floor, the pole wraps to the last one, GetPoleCount - 1.
						if(poleShapeIdx < 0)
						{
							poleShapeIdx = banner.GetPoleCount(UnlockAll) - 1;
						}
                    }
                    else
                    {
						if(poleShapeIdx < 1)
						{
							poleShapeIdx = banner.GetPoleCount(UnlockAll) - 1;
						}
					}
					break;
				}
				case SelectedCategory.BACKGROUND:
				{
					backgroundShapeIdx --;
					// C# integer division truncates toward zero, so index -1 gives atlas 0, not
					// -1. The shapeIdx < 0 test is what catches the wrap.
					backgroundAtlasIdx = Mathf.FloorToInt(backgroundShapeIdx / (backgroundNumRows * backgroundNumColumns));
					if(backgroundAtlasIdx < 0 || backgroundShapeIdx < 0)
					{
						// Last shape overall is rows * columns * textures - 1, for example 1 * 2 *
						// 3 - 1 = 5 for three background textures, with atlas 2.
						backgroundShapeIdx = backgroundNumRows * backgroundNumColumns * banner.GetBackgroundTexturesCount(UnlockAll) - 1;
						backgroundAtlasIdx = banner.GetBackgroundTexturesCount(UnlockAll) - 1;
					}
					break;
				}
				case SelectedCategory.BORDER:
				{
					borderShapeIdx --;
					if(borderShapeIdx < 0)
					{
						// Wraps to 15, the last of the 16 border cells.
						borderShapeIdx = borderNumRows * borderNumColumns - 1;
					}
					break;
				}
				case SelectedCategory.LOWER_CENTER:
				{
					lowerCenterShapeIdx --;
					lowerCenterAtlasIdx = Mathf.FloorToInt(lowerCenterShapeIdx / (lowerNumRows * lowerNumColumns));
					if(lowerCenterAtlasIdx < 0 || lowerCenterShapeIdx < 0)
					{
						lowerCenterShapeIdx = lowerNumRows * lowerNumColumns * banner.GetLowerCenterTexturesCount(UnlockAll) - 1;
						lowerCenterAtlasIdx = banner.GetLowerCenterTexturesCount(UnlockAll) - 1;
					}
					break;				
				}
				case SelectedCategory.LOWER_LEFT:
				{
					lowerLeftShapeIdx --;
					lowerLeftAtlasIdx = Mathf.FloorToInt(lowerLeftShapeIdx / (lowerNumRows * lowerNumColumns));
					if(lowerLeftAtlasIdx < 0 || lowerLeftShapeIdx < 0)
					{
						lowerLeftShapeIdx = lowerNumRows * lowerNumColumns * banner.GetLowerLeftTexturesCount(UnlockAll) - 1;
						lowerLeftAtlasIdx = banner.GetLowerLeftTexturesCount(UnlockAll) - 1;
					}
					break;
				}
				case SelectedCategory.LOWER_RIGHT:
				{
					lowerRightShapeIdx --;
					lowerRightAtlasIdx = Mathf.FloorToInt(lowerRightShapeIdx / (lowerNumRows * lowerNumColumns));
					if(lowerRightAtlasIdx < 0 || lowerRightShapeIdx < 0)
					{
						lowerRightShapeIdx = lowerNumRows * lowerNumColumns * banner.GetLowerRightTexturesCount(UnlockAll) - 1;
						lowerRightAtlasIdx = banner.GetLowerRightTexturesCount(UnlockAll) - 1;
					}
					break;
				}
				case SelectedCategory.MAIN_PATTERN:
				{
					mainPatternShapeIdx --;
					mainPatternAtlasIdx = Mathf.FloorToInt(mainPatternShapeIdx / (mainPatternNumRows * mainPatternNumColumns));
					if(mainPatternAtlasIdx < 0 || mainPatternShapeIdx < 0)
					{
						mainPatternShapeIdx = mainPatternNumRows * mainPatternNumColumns * banner.GetMainPatternTexturesCount(UnlockAll) - 1;
						mainPatternAtlasIdx = banner.GetMainPatternTexturesCount(UnlockAll) - 1;
					}
					break;
				}
				case SelectedCategory.MAIN:
				{
					mainShapeIdx --;
					mainAtlasIdx = Mathf.FloorToInt(mainShapeIdx / (mainNumRows * mainNumColumns));
					if(mainAtlasIdx < 0 || mainShapeIdx < 0)
					{
						mainShapeIdx = mainNumRows * mainNumColumns * banner.GetMainTexturesCount(UnlockAll) - 1;
						mainAtlasIdx = banner.GetMainTexturesCount(UnlockAll) - 1;
					}
					break;
				}
				case SelectedCategory.TOP:
				{
					topShapeIdx --;
					if(topShapeIdx < 0)
					{
						// Wraps to 7, the last of the 8 top cells.
						topShapeIdx = topNumRows * topNumColumns - 1;
					}
					break;
				}				
			}
			ApplyConfigurationToBanners();
		}
		
		//parse banner configuration for gui purposes
		private void ParseConfiguration()
		{
			// Expects nine '_' segments in the order GenerateConfigString writes, each split on
			// '-'. Fewer segments or parts throw IndexOutOfRangeException. int.TryParse writes 0
			// for a part that is not an integer, so a garbled value becomes index 0 rather than an
			// error.
			string[] configCategorySplit = personalBannerConfig.Split('_');
			// Overwrites the pole floor that Show set just before with the stored value.
			int.TryParse(configCategorySplit[0], out poleShapeIdx);
			
			string[] backgroundConfigSplit = configCategorySplit[1].Split('-');
			int.TryParse(backgroundConfigSplit[0], out backgroundAtlasIdx);
			int.TryParse(backgroundConfigSplit[1], out backgroundShapeIdx);
			int.TryParse(backgroundConfigSplit[2], out backgroundColorIdx);
			
			// Top, main and border segments carry two values and the rest three: main has no
			// colour, and top and border have no atlas.
			string[] topImageConfigSplit = configCategorySplit[2].Split('-');
			int.TryParse(topImageConfigSplit[0], out topShapeIdx);
			int.TryParse(topImageConfigSplit[1], out topColorIdx);
			
			string[] mainPatternConfigSplit = configCategorySplit[3].Split('-');
			int.TryParse(mainPatternConfigSplit[0], out mainPatternAtlasIdx);
			int.TryParse(mainPatternConfigSplit[1], out mainPatternShapeIdx);
			int.TryParse(mainPatternConfigSplit[2], out mainPatternColorIdx);
			
			string[] mainImageConfigSplit = configCategorySplit[4].Split('-');
			int.TryParse(mainImageConfigSplit[0], out mainAtlasIdx);
			int.TryParse(mainImageConfigSplit[1], out mainShapeIdx);
			
			string[] borderConfigSplit = configCategorySplit[5].Split('-');
			int.TryParse(borderConfigSplit[0], out borderShapeIdx);
			int.TryParse(borderConfigSplit[1], out borderColorIdx);
			
			string[] lowerLeftConfigSplit = configCategorySplit[6].Split('-');
			int.TryParse(lowerLeftConfigSplit[0], out lowerLeftAtlasIdx);
			int.TryParse(lowerLeftConfigSplit[1], out lowerLeftShapeIdx);
			int.TryParse(lowerLeftConfigSplit[2], out lowerLeftColorIdx);
			
			string[] lowerCenterConfigSplit = configCategorySplit[7].Split('-');
			int.TryParse(lowerCenterConfigSplit[0], out lowerCenterAtlasIdx);
			int.TryParse(lowerCenterConfigSplit[1], out lowerCenterShapeIdx);
			int.TryParse(lowerCenterConfigSplit[2], out lowerCenterColorIdx);
			
			string[] lowerRightConfigSplit = configCategorySplit[8].Split('-');
			int.TryParse(lowerRightConfigSplit[0], out lowerRightAtlasIdx);
			int.TryParse(lowerRightConfigSplit[1], out lowerRightShapeIdx);
			int.TryParse(lowerRightConfigSplit[2], out lowerRightColorIdx);
		}
		
		private void PersistConfiguration()
		{
			// Writes the working string to the profile and then starts a full game save.
			PlayerProfile.Instance.PersonalBannerConfig = personalBannerConfig;
			GarroTix.SaveGameSystem.SaveGameSystem.Instance.Save();			
		}
		
		private void ActivateSlaveBanners(bool activate)
		{
			// Turns every slave banner's GameObject on or off together.
			foreach (PersonalBannerConfigurator slave in slaveBanners)
			{
				slave.gameObject.SetActive(activate);
			}
		}
		
		public void SwitchSubScreen(GUIScreen newScreen)
		{
			// Hides the last sub-screen, if any, before showing the new one; newScreen must not be
			// null.
			if (currentScreen != null)
				currentScreen.Hide();
			currentScreen = newScreen;
			currentScreen.Show();
		}
		
		/// <summary>
		/// Generates the config string from the options selected in the GUI.
		/// </summary>
		/// <returns>
		/// The configuration string.
		/// </returns>
		/// <remarks>
		/// The configuration string contains the banner parameters for the different categories.
		/// Categories are defined in this order: pole, background, topImage, mainPattern, mainImage, border, lowerImageLeft, lowerImageMiddle, lowerImageRight
		/// In these categories we have indices in the following order: atlasIdx-shapeIdx-colorIdx
		/// </remarks>
		public string GenerateConfigString()
		{
			// Trace: pole 1 with every other index 0 gives
			// "1_0-0-0_0-0_0-0-0_0-0_0-0_0-0-0_0-0-0_0-0-0". Segments are joined by '_' and values
			// by '-', matching the splits in ParseConfiguration.
			string bannerConfigString = string.Empty;
			bannerConfigString += poleShapeIdx + "_";
			bannerConfigString += backgroundAtlasIdx + "-" + backgroundShapeIdx + "-" + backgroundColorIdx + "_";
			bannerConfigString += topShapeIdx + "-" + topColorIdx + "_";
			bannerConfigString += mainPatternAtlasIdx + "-" + mainPatternShapeIdx + "-" + mainPatternColorIdx + "_";
			bannerConfigString += mainAtlasIdx + "-" + mainShapeIdx + "_";
			bannerConfigString += borderShapeIdx + "-" + borderColorIdx + "_";
			bannerConfigString += lowerLeftAtlasIdx + "-" + lowerLeftShapeIdx + "-" + lowerLeftColorIdx + "_";
			bannerConfigString += lowerCenterAtlasIdx + "-" + lowerCenterShapeIdx + "-" + lowerCenterColorIdx + "_";
			bannerConfigString += lowerRightAtlasIdx + "-" + lowerRightShapeIdx + "-" + lowerRightColorIdx;
			// Also stored in the working field, so callers that ignore the return value still
			// update personalBannerConfig.
			personalBannerConfig = bannerConfigString;
			return bannerConfigString;
		}

        protected override void OnShowHandler()
        {
			// Slaves are hidden while the editor shows only when HideSlaveBannersWhenShown is set;
			// OnHideHandler turns them back on.
			if(HideSlaveBannersWhenShown){
				ActivateSlaveBanners(false);
			}
        }

        protected override void OnHideHandler()
        {
            // Every hide saves. If the hide follows Back, personalBannerConfig already holds the
            // reparsed stored values, so no edits get saved.
            SaveBannerConfig();
			if(HideSlaveBannersWhenShown){
				ActivateSlaveBanners(true);
			}
			// Unity's object test is false for a null or destroyed button. Clearing the highlight
			// makes the next visit start with nothing selected.
			if(currentSelectedButton)
			{
				currentSelectedButton.State = MenuButton.ButtonState.Active;
			}
        }
		
		private void OnColorSelected(MonoBehaviour sender)
		{
			//this is the way to determine quickly which color was clicked
			int selectedColorIdx = DataHelper.ParseInt(sender.name.Substring(5));
			ApplyColor(selectedColorIdx, currentCategory);
		}
		
		private void OnButtonClicked(MonoBehaviour sender)
		{
			if(sender.name == "BackButton")
			{
				// Back drops the edits: it reloads the profile string, reparses it and refreshes
				// the preview before leaving.
				personalBannerConfig = PlayerProfile.Instance.PersonalBannerConfig;
				ParseConfiguration();
				ApplyConfigurationToBanners();
				GUIScreenManager.Instance.GotoPreviousState();
			}
			else if(sender.name == "SaveButton")
			{
				// Save pushes the working string to the slaves and persists it before leaving.
				SaveBannerConfig();
				GUIScreenManager.Instance.GotoPreviousState();
			}
			else if(sender.name == "GuidonsButton")
			{
				// The cast expects category clicks to come from MenuButton components. Pole shows
				// only the shape panel, since it has no colour.
				SwitchSelectedButton((MenuButton)sender);
				shapePanel.SetActive(true);
				colorPanel.SetActive(false);
				currentCategory = SelectedCategory.POLE;
				CalculateHiddenShapeButtons(currentCategory);
			}
			else if(sender.name == "BackgroundsButton")
			{
				SwitchSelectedButton((MenuButton)sender);
				shapePanel.SetActive(true);
				colorPanel.SetActive(true);
				currentCategory = SelectedCategory.BACKGROUND;
				CalculateHiddenShapeButtons(currentCategory);
			}
			else if(sender.name == "TopImagesButton")
			{
				SwitchSelectedButton((MenuButton)sender);
				shapePanel.SetActive(true);
				colorPanel.SetActive(true);
				currentCategory = SelectedCategory.TOP;
				CalculateHiddenShapeButtons(currentCategory);
			}
			else if(sender.name == "MainPatternImagesButton")
			{
				SwitchSelectedButton((MenuButton)sender);
				shapePanel.SetActive(true);
				colorPanel.SetActive(true);
				currentCategory = SelectedCategory.MAIN_PATTERN;
				CalculateHiddenShapeButtons(currentCategory);
			}
			else if(sender.name == "MainImagesButton")
			{
				SwitchSelectedButton((MenuButton)sender);
				shapePanel.SetActive(true);
				// Main has no colour either, so only the shape panel opens.
				colorPanel.SetActive(false);
				currentCategory = SelectedCategory.MAIN;
				CalculateHiddenShapeButtons(currentCategory);
			}
			else if(sender.name == "BorderButton")
			{
				SwitchSelectedButton((MenuButton)sender);
				shapePanel.SetActive(true);
				colorPanel.SetActive(true);
				currentCategory = SelectedCategory.BORDER;
				CalculateHiddenShapeButtons(currentCategory);
			}
			else if(sender.name == "LowerLeftImagesButton")
			{
				SwitchSelectedButton((MenuButton)sender);
				shapePanel.SetActive(true);
				colorPanel.SetActive(true);
				currentCategory = SelectedCategory.LOWER_LEFT;
				CalculateHiddenShapeButtons(currentCategory);
			}
			else if(sender.name == "LowerMiddleImagesButton")
			{
				SwitchSelectedButton((MenuButton)sender);
				shapePanel.SetActive(true);
				colorPanel.SetActive(true);
				currentCategory = SelectedCategory.LOWER_CENTER;
				CalculateHiddenShapeButtons(currentCategory);
			}
			else if(sender.name == "LowerRightImagesButton")
			{
				SwitchSelectedButton((MenuButton)sender);
				shapePanel.SetActive(true);
				colorPanel.SetActive(true);
				currentCategory = SelectedCategory.LOWER_RIGHT;
				CalculateHiddenShapeButtons(currentCategory);
			}
			else if(sender.name == "NextShapeButton")
			{
				// Steps the current category, then re-evaluates which arrows to show at the new
				// index.
				NextShape(currentCategory);
				CalculateHiddenShapeButtons(currentCategory);
			}
			else if(sender.name == "PrevShapeButton")
			{
				// Same as the next arrow, in the other direction.
				PrevShape(currentCategory);
				CalculateHiddenShapeButtons(currentCategory);
			}
		}
	}
}
