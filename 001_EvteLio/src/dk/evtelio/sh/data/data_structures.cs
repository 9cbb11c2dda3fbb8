/*
 * Enums for game request, multiplayer game and participant states.
 */
namespace dk.evtelio.sh.data
{
	public enum GameRequestState
	{
	    Pending,
	    Invitation
	}
	
	public enum MultiplayerGameState
	{
	    None,
	    Start,
	    Active,
	    Finished,
	    Removed
	}
	
	public enum ParticipantState
	{
	    Active,
	    Finished,
	    Dropped,
	    AutoRevoked,
	    Dead,
	    DroppedDead
	}
}
