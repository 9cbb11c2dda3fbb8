/// <summary>
/// Log channels of the engine-side systems, used as Debug.LogInfo(DebugSystemChannel.X, message).
/// </summary>
public enum DebugSystemChannel
{
	MissionControlSystem
}
