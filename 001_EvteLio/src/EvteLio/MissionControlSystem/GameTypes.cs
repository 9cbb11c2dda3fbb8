namespace EvteLio.MissionControlSystem
{
	/// <summary>
	/// The game types as mission scripts see them through the GameType entity. The numbers are
	/// the values of the GameTypeCoop, GameTypeVS, GameTypeSingle and GameTypeHotseat entities.
	/// </summary>
	public enum GameTypes
	{
		COOP = 0,
		VS = 1,
		Single = 2,
		Hotseat = 3
	}
}
