/// <summary>
/// Log channels of the online services, used as Debug.Log(LogFilter.X, message).
/// </summary>
public enum LogFilter
{
	Multiplayer
}
