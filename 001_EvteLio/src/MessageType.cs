/// <summary>
/// Numbers of the messages the camera handlers subscribe to on CameraEventQueues.Default. The
/// queue carries CameraEventMessages: a camera event with positions is the reveal of a unit, a
/// unit move is Move, and the event queue reports its start and end. The three unit intents are
/// numbered after the CameraEventMessages members.
/// </summary>
public static class MessageType
{
	public const int CameraEvent = (int)CameraEventMessages.Reveal;
	public const int PostUnitMoveActionIntent = (int)CameraEventMessages.Move;
	public const int PreUnitMoveItems = 100;
	public const int PreUnitAttackActionIntent = 101;
	public const int PostUnitAttackActionIntent = 102;
	public const int PreQueueModelExecution = (int)CameraEventMessages.PreQueueModelExecution;
	public const int PostQueueModelExecution = (int)CameraEventMessages.PostQueueModelExecution;
}
