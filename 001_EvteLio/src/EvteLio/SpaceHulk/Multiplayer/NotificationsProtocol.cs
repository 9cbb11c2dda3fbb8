/*
 * Notification kinds for game and invitation events, plus a callback type that receives an
 * SFSObject payload.
 */
using Sfs2X.Entities.Data;

namespace EvteLio.SpaceHulk.Multiplayer
{
	public enum NotificationMessageType
	{
		GameStarted,
		TurnStarted,
		GameFinished,
		InviteReceived,
		InviteDeclined,
		PlayerRevoked,
		InviteRevoked,
		AutoRevoked,
		TeammateRevoked
	}
	
	public delegate void AssuredMessageDelegate(ISFSObject data);
}
