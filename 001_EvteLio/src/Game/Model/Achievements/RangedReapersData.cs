/*
 * Keeps achievement progress as genestealer kill counts per space marine, keyed by the marine's
 * unit Id. The dictionary is stored under "killedCounts" after the base AchievementData state, and
 * both constructors leave it non-null. Adds accumulate onto the current count, and the check
 * passes once any one marine reaches 10.
 */
using System;
using System.Collections.Generic;
using EvteLio.SpaceHulk.Serialization;
using System.Runtime.Serialization;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem;

namespace Game.Model.Achievements
{
	[Serializable]
	public class RangedReapersData : AchievementData, ISerializable
	{
		[CustomSerialized]
		protected Dictionary<int, int> killedCounts;

		protected RangedReapersData(SerializationInfo info, StreamingContext context) : base (info, context)
		{
			// The "killedCounts" key must match the one written in GetObjectData.
			killedCounts = SerializationHelper.DeserializeDictionary<int, int>(info, "killedCounts");
		}

		public RangedReapersData() : base()
		{
			killedCounts = new Dictionary<int, int>();
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			SerializationHelper.SerializeDictionary(info, "killedCounts", killedCounts);
		}

		public void ResetKilledCounts()
		{
			killedCounts.Clear();
		}

		public void AddKilledGenestealers(SHUnit spaceMarine, int count)
		{
			// A marine with no entry reads as 0, so adding 4 stores 4 and a later 3 makes 7.
			var aCount = GetKilledGenestealersCount(spaceMarine);
			aCount += count;
			killedCounts[spaceMarine.Id] = aCount;
		}

		public int GetKilledGenestealersCount(SHUnit spaceMarine)
		{
			int result;
			if (killedCounts.TryGetValue(spaceMarine.Id, out result))
			{
				return result;
			}
			return 0;
		}

		public bool CheckUltraMarinesKilled10Genestealers()
		{
			// Tests each marine on their own, not the total: counts of 6 and 5 return false.
			foreach (int count in killedCounts.Values)
			{
				if (count >= 10)
				{
					return true;
				}
			}
			return false;
		}
	}
}
