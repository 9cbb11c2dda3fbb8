/// <summary>
/// Game modes: Normal or Endless.
/// </summary>
public enum GameMode
{
	Normal,
	Endless
}
