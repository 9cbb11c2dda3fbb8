/*
 * Tracks an AI group by integer id together with the smallest marine distance ever reported to it,
 * which doubles as the group's Order; both serialization directions go through
 * SerializationHelper.
 */
using System;
using System.Runtime.Serialization;
using GarroTix.NetworkedCombatSystem;

namespace Game.AI
{
	[Serializable]
	public class AIGroup : ISerializable
	{
		/// <summary>
		/// Starts at int.MaxValue so the first reported distance always replaces it, and a group
		/// with no report yet shows int.MaxValue as its Order.
		/// </summary>
		private int minDistanceToMarine = int.MaxValue;

		protected AIGroup(SerializationInfo info, StreamingContext context)
		{
			SerializationHelper.Deserialize(this, info, context);
		}

		public AIGroup(int id)
		{
			Id = id;
		}
		
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			SerializationHelper.Serialize(this, info, context);
		}

		public int Id { get; private set; }

		public int MinDistanceToMarine { get { return minDistanceToMarine; } }

		public int Order { get { return minDistanceToMarine; } }

		/// <summary>
		/// Only ever lowers the stored value: reports of 7 then 5 then 9 leave 5.
		/// </summary>
		public void UpdateMinDistance(int dist)
		{
			if (dist < minDistanceToMarine)
			{
				minDistanceToMarine = dist;
			}
		}

		public override string ToString()
		{
			return string.Format("Id: {0}; Ord: {1}; Dst: {2}", Id, Order, MinDistanceToMarine);
		}
	}
}
