/*
 * Handles the quick-save and quick-load keys for the whole session from one persistent object: the
 * first instance survives scene loads and later copies destroy themselves in Start. Quick save
 * needs an initialised world, a selected campaign, a difficulty other than Impossible, and saving
 * not disabled. Quick load needs only an existing quick-save slot, and it first cleans up the
 * running game when one exists.
 */
using UnityEngine;
using GarroTix.NetworkedCombatSystem.Model;

public class SaveLoadSystemTester : MonoBehaviour
{

	private static SaveLoadSystemTester I;

	private float[] timeScales = {1.0f, 0.5f, 0.1f};
	private int currentTimeScale;

	void Start()
	{
		if (I != null)
		{
			DestroyImmediate(gameObject);
			return;
		}

		I = this;

		DontDestroyOnLoad(gameObject);
	}

	void Update()
	{
		// Both keys are ignored while a tutorial is showing.
		if (TutorialManager.Instance.IsTutorialShowing)
		{
			return;
		}
		bool quickSaveEnable = false;
		if (WorldModel.IsInitialized && WorldModel.Instance.CurrentCampaignHasBeenSelected() && WorldModel.Instance.GameDifficulty != GameDifficulty.Impossible && !WorldModel.Instance.GameDifficultySavingDisabled)
		{
			quickSaveEnable = true;
		}
		if (quickSaveEnable && cInput.GetKeyDown(GameKeys.QuickSave))
		{
			SaveGameController.Instance.QuickSave();
			Debug.LW("Quick Save!");
		}

	    if (cInput.GetKeyDown(GameKeys.QuickLoad))
        {
            SaveSlot quickLoadSlot = SaveGameController.Instance.GetQuickSaveSlot();

            if (quickLoadSlot != null)
            {
                if (GameController.Instance != null)
                    GameController.Instance.CleanupGameData();

                SaveGameController.Instance.LoadGame(quickLoadSlot.SlotId);

                Debug.LW("Quick Load!");
            }
        }
    }
}
