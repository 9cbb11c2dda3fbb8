/// <summary>
/// Log channels of the game systems, used with Debug.LogInfo/LogError and GetCategoryLogLevel.
/// </summary>
public enum DebugType
{
	Game,
	MissionControl
}
