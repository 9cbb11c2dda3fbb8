using EvteLio.SpaceHulk.GUI;
using GarroTix.NetworkedCombatSystem.GameActions;
using UnityEngine;

/// <summary>
/// The HUD's end turn button (IngameGUIManager.EndTurnButton) and its hotkey (GameKeys.EndTurn): while the player
/// has input, the turn ends with a NextTurnAction, after a Yes/No question when the gameplay option asks for one
/// (SystemSettings.EndTurnConfirmation).
/// </summary>
public class EndTurnButton : MonoBehaviour
{
	private void OnClick()
	{
		RequestEndTurn();
	}

	private void Update()
	{
		if (cInput.GetKeyUp(GameKeys.EndTurn))
			RequestEndTurn();
	}

	private void RequestEndTurn()
	{
		if (StateManager.State != GameStates.UserInput)
			return;
		if (SystemSettings.Instance.EndTurnConfirmation)
			IngameGUIManager.Instance.ShowContinueCancel(Localizer.GetText("GAME_TEXT_ENDTURN_CONFIRM"), EndTurn, null);
		else
			EndTurn();
	}

	private void EndTurn()
	{
		if (StateManager.State == GameStates.UserInput)
			ActionManager.Instance.PerformAction(new NextTurnAction());
	}
}
