/// <summary>
/// Log channels of the game model, used as Debug.Log(DebugChannels.X, message).
/// </summary>
public enum DebugChannels
{
	Load,
	GameState
}
