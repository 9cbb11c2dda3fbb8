/*
 * Boots straight into one mission: Start sets the language from saved settings, runs global and
 * achievement setup, turns tutorials off, generates units, then starts a single game with
 * missionKey.
 */
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

public class QuickLoadLevel : MonoBehaviour
{
    [SerializeField]
    private string missionKey = "MessengerOfPurgatory/Mission 1";

    [SerializeField]
    private string[] missionKeys = new[]{
        "MessengerOfPurgatory/Mission 1",
        "SinOfDamnation/Intro 1",
        "OfMenAndHonour_SE/Mission 1",
        "FlashMissions/Exit_01"
    };

    private void Start()
    {
        Localizer.SetLanguage(SystemSettings.Instance.PreferredLanguage);

        GameController.InitGlobal();

        AchievementManager.Instance.Init();

        TutorialManager.Instance.Enabled = false;

        WorldModel.Instance.GenerateUnits();

        GameController.StartSingleGame(missionKey);
    }
}
