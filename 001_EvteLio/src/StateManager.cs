using GarroTix.Core;

/// <summary>
/// Who may act in the running game: the player (UserInput), the AI (AIInput), the game itself
/// (GameInput: scripted parts), or nobody while the events of an action play (Processing) or a
/// network state is awaited (NetworkWait). Transitions move the state only from the states they
/// are listed for; SetState sets it directly.
/// </summary>
public static class StateManager
{
	public delegate void StateChangedDelegate(GameStates from, GameStates to);

	/// <summary>
	/// Called after every change of the state.
	/// </summary>
	public static event StateChangedDelegate StateChanged;

	private static FiniteStateMachine machine;

	private static FiniteStateMachine Machine
	{
		get
		{
			if (machine == null)
				machine = CreateMachine();
			return machine;
		}
	}

	public static GameStates State
	{
		get { return (GameStates)Machine.GetCurrentState(); }
	}

	/// <summary>
	/// False, with the state unchanged, when the transition does not start from the current state.
	/// </summary>
	public static bool Apply(GameTransitions transition)
	{
		return Machine.ApplyTransition(transition);
	}

	public static void SetState(GameStates state)
	{
		Machine.SetCurrentState(state);
	}

	/// <summary>
	/// Back to None, as before a game.
	/// </summary>
	public static void Reset()
	{
		Machine.SetCurrentState(GameStates.None);
	}

	private static FiniteStateMachine CreateMachine()
	{
		FiniteStateMachine fsm = new FiniteStateMachine();
		fsm.AddStates(typeof(GameStates));
		fsm.onStateChange = OnStateChange;

		// a game starts processing (its opening events), local or remote
		fsm.AddGroupTransition(GameTransitions.Init, GameStates.Processing, GameStates.None, GameStates.UserInput, GameStates.AIInput, GameStates.GameInput, GameStates.Processing, GameStates.Interrupted);
		fsm.AddGroupTransition(GameTransitions.InitRemote, GameStates.NetworkWait, GameStates.None, GameStates.Processing);
		fsm.AddGroupTransition(GameTransitions.InitProcessing, GameStates.Processing, GameStates.None, GameStates.NetworkWait);

		// control is handed over once the events are played
		fsm.AddGroupTransition(GameTransitions.UserControls, GameStates.UserInput, GameStates.Processing, GameStates.BeforeUserInput, GameStates.GameInput, GameStates.NetworkWait, GameStates.UserInput);
		fsm.AddGroupTransition(GameTransitions.AIControls, GameStates.AIInput, GameStates.Processing, GameStates.BeforeAIInput, GameStates.GameInput, GameStates.NetworkWait, GameStates.AIInput);
		fsm.AddGroupTransition(GameTransitions.UserToStoryControls, GameStates.GameInput, GameStates.UserInput, GameStates.Processing);

		// an action closes input until its events are played
		fsm.AddStateTransition(GameStates.UserInput, GameStates.BeforeUserInput, GameTransitions.PreUserAction);
		fsm.AddGroupTransition(GameTransitions.UserAction, GameStates.Processing, GameStates.UserInput, GameStates.BeforeUserInput);
		fsm.AddGroupTransition(GameTransitions.AIAction, GameStates.Processing, GameStates.AIInput, GameStates.BeforeAIInput);
		fsm.AddStateTransition(GameStates.GameInput, GameStates.Processing, GameTransitions.GameAction);
		fsm.AddStateTransition(GameStates.AIInput, GameStates.BeforeAIInput, GameTransitions.AISelectionDone);
		fsm.AddStateTransition(GameStates.UserInput, GameStates.UserInput, GameTransitions.ActionSelected);

		// network states
		fsm.AddGroupTransition(GameTransitions.WaitNetworkState, GameStates.NetworkWait, GameStates.Processing, GameStates.UserInput, GameStates.AIInput);
		fsm.AddStateTransition(GameStates.NetworkWait, GameStates.Processing, GameTransitions.ReceivedNetworkState);

		// pause and interruption
		fsm.AddGroupTransition(GameTransitions.PauseGame, GameStates.GamePaused, GameStates.UserInput, GameStates.AIInput, GameStates.GameInput, GameStates.Processing);
		fsm.AddStateTransition(GameStates.GamePaused, GameStates.Processing, GameTransitions.UnpauseGame);
		fsm.AddGroupTransition(GameTransitions.InterruptGame, GameStates.Interrupted, GameStates.UserInput, GameStates.AIInput, GameStates.GameInput, GameStates.Processing, GameStates.NetworkWait, GameStates.GamePaused);
		return fsm;
	}

	private static void OnStateChange(int fromState, int toState, int transition)
	{
		if (StateChanged != null)
			StateChanged((GameStates)fromState, (GameStates)toState);
	}
}
