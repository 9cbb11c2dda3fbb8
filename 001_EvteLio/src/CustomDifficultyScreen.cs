/*
 * Lets the player view and edit the custom difficulty settings held on WorldModel.Instance. Each
 * setting uses a group of four checkboxes, one per enum value. Awake hides the panel and labels
 * every box. Show makes the panel visible, copies the saving flag into its checkbox and ticks the
 * box matching each current setting. UpdateWorldModelCustomDifficulty reads the first ticked box
 * of each group back into WorldModel, using the same index-to-value order as Show.
 */
using UnityEngine;

using GarroTix.NetworkedCombatSystem.Model;

using System;

public class CustomDifficultyScreen : MonoBehaviour
{
	/// <summary>
	/// A serialized group of toggles addressed by position; index i is matched to the i-th enum
	/// value by both Show and UpdateWorldModelCustomDifficulty.
	/// </summary>
	[Serializable]
	private class CheckboxOptions
	{
		[SerializeField]
		private UIToggle[] checkBoxes;
		
		public void SetCheckboxLabel(int checkboxIndex, string text)
		{
			// Expects each toggle to have a direct child named "Label" carrying a UILabel; if that
			// child is missing, Find returns null and this line throws.
			checkBoxes[checkboxIndex].transform.Find("Label").GetComponent<UILabel>().text = text;
		}
		
		public void SetCheckBoxSelected(int checkboxIndex)
		{
			// Only the given toggle is set; this method leaves the other toggles in the group as
			// they are.
			checkBoxes[checkboxIndex].value = true;
		}
		
		/// <summary>
		/// Scans from index 0 and returns the first ticked toggle, so if boxes 1 and 3 are both
		/// ticked the result is 1; it returns -1 when none is ticked or the array is empty.
		/// </summary>
		public int GetValueIndex()
		{
			for (int i = 0; i < checkBoxes.Length; ++i)
			{
				if (checkBoxes[i].value)
				{
					return i;
				}
			}

			return -1;
		}
	}
	
	// Serialized variables
	[SerializeField]
	private UIPanel panel;

	/// <summary>
	/// Awake labels boxes 0 to 3 of each group, so every group needs at least four toggles in that
	/// order.
	/// </summary>
	[SerializeField]
	private CheckboxOptions SpawnRateOptions;
	
	[SerializeField]
	private CheckboxOptions CTHOptions;
	
	[SerializeField]
	private CheckboxOptions APOptions;
	
	[SerializeField]
	private CheckboxOptions ReinforcementOptions;

	public void Awake()
	{
		// Hide runs before the labels are set, so the panel starts invisible until Show is called.
		Hide();

		SpawnRateOptions.SetCheckboxLabel(0, Localizer.GetText("MENU_TEXT_CUSTOMDIFFICULTY_LESS"));
		SpawnRateOptions.SetCheckboxLabel(1, Localizer.GetText("MENU_TEXT_CUSTOMDIFFICULTY_NORMAL"));
		SpawnRateOptions.SetCheckboxLabel(2, Localizer.GetText("MENU_TEXT_CUSTOMDIFFICULTY_MORE"));
		SpawnRateOptions.SetCheckboxLabel(3, Localizer.GetText("MENU_TEXT_CUSTOMDIFFICULTY_LOTS"));
		
		ReinforcementOptions.SetCheckboxLabel(0, Localizer.GetText("MENU_TEXT_CUSTOMDIFFICULTY_REINFORCEMENTS_REVIVE"));
		ReinforcementOptions.SetCheckboxLabel(1, Localizer.GetText("MENU_TEXT_CUSTOMDIFFICULTY_REINFORCEMENT_SAMELEVEL"));
		ReinforcementOptions.SetCheckboxLabel(2, Localizer.GetText("MENU_TEXT_CUSTOMDIFFICULTY_REINFORCEMENT_ONESMALLERLEVEL"));
		ReinforcementOptions.SetCheckboxLabel(3, Localizer.GetText("MENU_TEXT_CUSTOMDIFFICULTY_REINFORCEMENT_ROOKIES"));
		
		// AP and CTH boxes are labelled with plain numbers instead of localized text; only the box
		// index is read back, never the label.
		APOptions.SetCheckboxLabel(0, "" + -1);
		APOptions.SetCheckboxLabel(1, "" + 0);
		APOptions.SetCheckboxLabel(2, "" + 1);
		APOptions.SetCheckboxLabel(3, "" + 2);
		
		CTHOptions.SetCheckboxLabel(0, "" + -5);
		CTHOptions.SetCheckboxLabel(1, "" + 0);
		CTHOptions.SetCheckboxLabel(2, "" + 5);
		CTHOptions.SetCheckboxLabel(3, "" + 10);
	}
	
	/// <summary>
	/// Mirrors WorldModel.GameDifficultySavingDisabled; Show copies it in, and
	/// UpdateWorldModelCustomDifficulty copies it back.
	/// </summary>
	[SerializeField]
	private UIToggle DisableSaveCheckbox;

	public void Show()
	{
		// Visibility is controlled only by panel alpha (1 here, 0 in Hide); the GameObject stays
		// active either way.
		panel.alpha = 1;
		
		DisableSaveCheckbox.value = WorldModel.Instance.GameDifficultySavingDisabled;
		
		// Stays 0 when the enum value matches no case, so an unlisted spawn value ticks the first
		// box (Less), not the None box.
		int spawnOption = 0;
		switch (WorldModel.Instance.GameDifficultySpawnRateBonus)
		{
		case GameDifficultySpawnRateBonus.Less:
			spawnOption = 0;
			break;
		
		case GameDifficultySpawnRateBonus.None:
			spawnOption = 1;
			break;
			
		case GameDifficultySpawnRateBonus.More:
			spawnOption = 2;
			break;
		
		case GameDifficultySpawnRateBonus.EvenMore:
			spawnOption = 3;
			break;
		
		default:
			break;
		}
		SpawnRateOptions.SetCheckBoxSelected(spawnOption);
		
		int apOption = 0;
		switch (WorldModel.Instance.GameDifficultyApBonus)
		{
		case GameDifficultyApBonus.Less:
			apOption = 0;
			break;
		
		case GameDifficultyApBonus.None:
			apOption = 1;
			break;
			
		case GameDifficultyApBonus.More:
			apOption = 2;
			break;
		
		case GameDifficultyApBonus.EvenMore:
			apOption = 3;
			break;
		
		default:
			break;
		}
		APOptions.SetCheckBoxSelected(apOption);
		
		int cthOption = 0;
		switch (WorldModel.Instance.GameDifficultyCTHBonus)
		{
		case GameDifficultyCTHBonus.Less:
			cthOption = 0;
			break;
		
		case GameDifficultyCTHBonus.None:
			cthOption = 1;
			break;
			
		case GameDifficultyCTHBonus.More:
			cthOption = 2;
			break;
		
		case GameDifficultyCTHBonus.EvenMore:
			cthOption = 3;
			break;
		
		default:
			break;
		}
		CTHOptions.SetCheckBoxSelected(cthOption);
		
		int reinforcementOption = 0;
		switch (WorldModel.Instance.GameDifficultyReinforcementsType)
		{
		case GameDifficultyReinforcementsType.ReviveTroops:
			reinforcementOption = 0;
			break;
		
		case GameDifficultyReinforcementsType.SameLevelTroops:
			reinforcementOption = 1;
			break;
			
		case GameDifficultyReinforcementsType.MinusOneLevelTroops:
			reinforcementOption = 2;
			break;
		
		case GameDifficultyReinforcementsType.RookieTroops:
			reinforcementOption = 3;
			break;
		
		default:
			break;
		}
		ReinforcementOptions.SetCheckBoxSelected(reinforcementOption);
	}
	
	public void Hide()
	{
		panel.alpha = 0;
	}
	
	public void UpdateWorldModelCustomDifficulty()
	{
		// The saving flag is copied straight from its checkbox.
		WorldModel.Instance.GameDifficultySavingDisabled = DisableSaveCheckbox.value;
				
		// Starts at None, so if no box is ticked (GetValueIndex returns -1) the setting becomes
		// None; for example, box 2 gives More.
		GameDifficultySpawnRateBonus SpawnBonus = GameDifficultySpawnRateBonus.None;
		switch (SpawnRateOptions.GetValueIndex())
		{
		case 0:
			SpawnBonus = GameDifficultySpawnRateBonus.Less;
			break;
		
		case 1:
			SpawnBonus = GameDifficultySpawnRateBonus.None;
			break;
			
		case 2:
			SpawnBonus = GameDifficultySpawnRateBonus.More;
			break;
		
		case 3:
			SpawnBonus = GameDifficultySpawnRateBonus.EvenMore;
			break;
		
		default:
			break;
		}
		WorldModel.Instance.GameDifficultySpawnRateBonus = SpawnBonus;
		
		GameDifficultyApBonus ApBonus = GameDifficultyApBonus.None;
		switch (APOptions.GetValueIndex())
		{
		case 0:
			ApBonus = GameDifficultyApBonus.Less;
			break;
		
		case 1:
			ApBonus = GameDifficultyApBonus.None;
			break;
			
		case 2:
			ApBonus = GameDifficultyApBonus.More;
			break;
		
		case 3:
			ApBonus = GameDifficultyApBonus.EvenMore;
			break;
		
		default:
			break;
		}
		WorldModel.Instance.GameDifficultyApBonus = ApBonus;
		
		// Same pattern as spawn rate: an index outside 0 to 3 leaves CthBonus at None.
		GameDifficultyCTHBonus CthBonus = GameDifficultyCTHBonus.None;
		switch (CTHOptions.GetValueIndex())
		{
		case 0:
			CthBonus = GameDifficultyCTHBonus.Less;
			break;
		
		case 1:
			CthBonus = GameDifficultyCTHBonus.None;
			break;
			
		case 2:
			CthBonus = GameDifficultyCTHBonus.More;
			break;
		
		case 3:
			CthBonus = GameDifficultyCTHBonus.EvenMore;
			break;
		
		default:
			break;
		}
		WorldModel.Instance.GameDifficultyCTHBonus = CthBonus;
		
		// Unlike the three bonus groups, the fallback here is ReviveTroops, the value of index 0,
		// so with no box ticked the first option is stored.
		GameDifficultyReinforcementsType ReinforcementType = GameDifficultyReinforcementsType.ReviveTroops;
		switch (ReinforcementOptions.GetValueIndex())
		{
		case 0:
			ReinforcementType = GameDifficultyReinforcementsType.ReviveTroops;
			break;
		
		case 1:
			ReinforcementType = GameDifficultyReinforcementsType.SameLevelTroops;
			break;
			
		case 2:
			ReinforcementType = GameDifficultyReinforcementsType.MinusOneLevelTroops;
			break;
		
		case 3:
			ReinforcementType = GameDifficultyReinforcementsType.RookieTroops;
			break;
		
		default:
			break;
		}
		WorldModel.Instance.GameDifficultyReinforcementsType = ReinforcementType;
	}
}
