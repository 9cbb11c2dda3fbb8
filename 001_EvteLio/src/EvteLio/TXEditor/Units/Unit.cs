namespace EvteLio.TXEditor.Units
{
	/// <summary>
	/// A unit as the level editor lists it: who it is, its two weapons and the squad it is
	/// assigned to.
	/// </summary>
	public class Unit
	{
		/// <summary>
		/// Name of the unit type, as UnitSHID names it.
		/// </summary>
		public string SHID = string.Empty;

		public string UniqueId = string.Empty;

		public string NameKey = string.Empty;

		public string CharacterClass = string.Empty;

		public string Description = string.Empty;

		/// <summary>
		/// Sprite name of the unit's portrait.
		/// </summary>
		public string Icon = string.Empty;

		public string Weapon1 = string.Empty;

		public string Weapon2 = string.Empty;

		/// <summary>
		/// Index of the squad the unit belongs to; -1 when it is unassigned.
		/// </summary>
		public int SquadIndex = -1;
	}
}
