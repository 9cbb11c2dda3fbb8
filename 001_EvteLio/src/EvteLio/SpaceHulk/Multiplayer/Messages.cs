/*
 * Network session states and the transitions between them. They cover authentication, slot
 * refresh, game requests, invitations, buddies, cloud sync, and joining games and lobbies.
 */
namespace EvteLio.SpaceHulk.Multiplayer
{
	public enum NetworkStates
	{
		Ready,
		Failure,

		//authentication
		RequestingId,
		CreatingAccount,
		LoggingIn,

		RefreshingSlots,
		RequestingGame,
		DecliningInvitation,
		AcceptingInvitation,
		RemovingBuddy,
		RevokingGame,
		SendingToCloud,
		UpdatingFromCloud,

		StartingGame,
		Game,

		StartingLobby,
		Lobby,

		CreateGame
	}

	/// <summary>
	/// Most operations come as a triple: the request, then its Success and Failure outcomes.
	/// RequestGame is the exception, pairing Failure with Pending and having no Success.
	/// </summary>
	public enum NetworkTransitions
	{
		//general
		FailureHandled,

		//authentication
		RequestId,
		RequestIdFailure,
		RequestIdSuccess,

		CreateAccount,
		CreateAccountFailure,
		CreateAccountSuccess,

		Login,
		LoginFailure,
		LoginSuccess,

		RefreshSlots,
		RefreshSlotsSuccess,
		RefreshSlotsFailure,

		RequestGame,
		RequestGameFailure,
		RequestGamePending,

		DeclineInvitation,
		DeclineInvitationSuccess,
		DeclineInvitationFailure,

		RemoveBuddy,
		RemoveBuddySuccess,
		RemoveBuddyFailure,

		RevokeGame,
		RevokeGameSuccess,
		RevokeGameFailure,

		AcceptInvitation,
		AcceptInvitationSuccess,
		AcceptInvitationFailure,

		SendToCloud,
		SendToCloudSuccess,
		SendToCloudFailure,

		ReceiveFromCloud,
		ReceiveFromCloudSuccess,
		ReceiveFromCloudFailure,

		/// <summary>
		/// JoinGame and JoinLobby each add an exit transition and a general failure transition
		/// beside their triple.
		/// </summary>
		JoinGame,
		JoinGameSuccess,
		JoinGameFailure,
		ExitGame,
		GameFailure,

		JoinLobby,
		JoinLobbySuccess,
		JoinLobbyFailure,

		ExitLobby,
		LobbyFailure
	}
}
