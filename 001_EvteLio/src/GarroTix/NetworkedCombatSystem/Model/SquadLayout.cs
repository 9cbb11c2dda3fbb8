using System;

namespace GarroTix.NetworkedCombatSystem.Model
{
	/// <summary>
	/// Which roster units stand in which slot of the player's squads: two squads of five, slot 0
	/// being the squad leader.
	/// </summary>
	[Serializable]
	public class SquadLayout
	{
		public const int SquadCount = 2;
		public const int SquadSize = 5;

		private GeneratedUnit[] slots = new GeneratedUnit[SquadCount * SquadSize];

		/// <summary>
		/// Null for an empty slot.
		/// </summary>
		public GeneratedUnit Get(int squadIndex, int slot)
		{
			return slots[squadIndex * SquadSize + slot];
		}

		public void Set(int squadIndex, int slot, GeneratedUnit unit)
		{
			slots[squadIndex * SquadSize + slot] = unit;
		}

		public bool Contains(GeneratedUnit unit)
		{
			return unit != null && Array.IndexOf(slots, unit) >= 0;
		}

		/// <summary>
		/// A squad is named after its leader; empty when it has none.
		/// </summary>
		public string GetSquadName(int squadIndex)
		{
			GeneratedUnit leader = Get(squadIndex, 0);
			return leader != null ? leader.Name : string.Empty;
		}
	}
}
