/// <summary>
/// Numbered log areas; callers pass an area as its number, as Debug.Log((int)DebugSection.Areas.X, message).
/// </summary>
public static class DebugSection
{
	public enum Areas
	{
		AIAndMission,
		NetworkDebug
	}
}
