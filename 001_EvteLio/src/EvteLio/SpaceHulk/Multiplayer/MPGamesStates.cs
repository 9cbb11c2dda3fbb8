/*
 * States and transitions for a multiplayer game session. They cover the initial state, user
 * actions, state requests, replay and finishing online.
 */
using UnityEngine;

namespace EvteLio.SpaceHulk.Multiplayer
{
	public enum MPGameStates
	{
		None,

		WaitingInitialState,
		CheckState,
	
		WaitingUserAction,
		SendingUserAction,

		RequestingState,
		
		Replaying,
		Replayed,
		FinishingOnine
	}

	/// <summary>
	/// Numbered from 0 in declaration order, the same as MPGameStates.
	/// </summary>
	public enum MPGameTransitions
	{
		SendInitialState,
		ContinueGame,
		ReceivedInitialState,

		UserActionMode,
		SendUserAction,
		ActionAccepted,

		RequestState,
		ReceivedState,
		StartAI,
		
		StartReplay,
		ReplayDone,
		ConfirmReplay,
		
		FinishGame,
		FinishGameOnline,
		FinishGameOnlineComplete
	}
}
