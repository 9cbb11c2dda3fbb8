// Stands in for the SmartFox client's SFSEvent: the event types a client dispatches, and the event itself.
using System.Collections;

namespace Sfs2X.Core
{
	public class SFSEvent : BaseEvent
	{
		// params: success (bool), errorMessage (string) when success is false
		public const string CONNECTION = "connection";
		// params: reason (string)
		public const string CONNECTION_LOST = "connectionLost";
		// params: user (User), zone (string), data (ISFSObject)
		public const string LOGIN = "login";
		// params: errorMessage (string), errorCode (short)
		public const string LOGIN_ERROR = "loginError";
		public const string LOGOUT = "logout";
		// params: room (Room)
		public const string ROOM_JOIN = "roomJoin";
		// params: errorMessage (string), errorCode (short)
		public const string ROOM_JOIN_ERROR = "roomJoinError";
		// params: room (Room)
		public const string ROOM_ADD = "roomAdd";
		// params: errorMessage (string), errorCode (int)
		public const string ROOM_CREATION_ERROR = "roomCreationError";
		// params: room (Room)
		public const string ROOM_REMOVE = "roomRemove";
		// params: room (Room)
		public const string ROOM_CAPACITY_CHANGE = "roomCapacityChange";
		// params: cmd (string), params (SFSObject), sourceRoom (int)
		public const string EXTENSION_RESPONSE = "extensionResponse";
		// params: room (Room), sender (User), message (string), data (ISFSObject)
		public const string PUBLIC_MESSAGE = "publicMessage";
		// params: sender (User), message (string), data (ISFSObject)
		public const string PRIVATE_MESSAGE = "privateMessage";
		// params: user (User), room (Room)
		public const string USER_ENTER_ROOM = "userEnterRoom";
		// params: user (User), room (Room)
		public const string USER_EXIT_ROOM = "userExitRoom";
		// params: room (Room), uCount (int), sCount (int)
		public const string USER_COUNT_CHANGE = "userCountChange";
		// params: room (Room), changedVars (ArrayList of names)
		public const string ROOM_VARIABLES_UPDATE = "roomVariablesUpdate";
		// params: user (User), changedVars (ArrayList of names)
		public const string USER_VARIABLES_UPDATE = "userVariablesUpdate";

		public SFSEvent(string type) : base(type)
		{
		}

		public SFSEvent(string type, Hashtable args) : base(type, args)
		{
		}
	}
}
