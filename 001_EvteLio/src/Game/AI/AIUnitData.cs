/*
 * Holds AI bookkeeping for one SHUnit: its AI state, the AIGroup it belongs to, two reveal flags
 * and a turn counter, all serialized through SerializationHelper. A new instance starts Disabled
 * with no group. Order is read through the group, so a group must be assigned before Order gives a
 * real value.
 */
using UnityEngine;
using GarroTix.NetworkedCombatSystem.Model;
using EvteLio.SpaceHulk.Serialization;
using System;
using System.Runtime.Serialization;
using GarroTix.NetworkedCombatSystem;

namespace Game.AI
{
	[Serializable]
	public class AIUnitData : ISerializable
	{
		private SHUnit unit = null;

		private AIGroup group = null;

		private AIUnitState state;

		private bool reveal = false;

		private bool revealBroodlord = false;

		private int turns = 0;

		protected AIUnitData(SerializationInfo info, StreamingContext context)
		{
			SerializationHelper.Deserialize(this, info, context);
		}

		public AIUnitData(SHUnit unit)
		{
			this.unit = unit;
			this.State = AIUnitState.Disabled;
			this.Group = null;
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			SerializationHelper.Serialize(this, info, context);
		}

		/// <summary>
		/// Null means the unit is ungrouped, which is how the constructor leaves it.
		/// </summary>
		public AIGroup Group
		{
			get
			{
				return group;
			}
			set
			{
				group = value;
			}
		}
		
		public bool Reveal
		{
			get
			{
				return reveal;
			}
			set
			{
				reveal = value;
			}
		}

		public bool RevealBroodlord
		{
			get
			{
				return revealBroodlord;
			}
			set
			{
				revealBroodlord = value;
			}
		}

		public AIUnitState State
		{
			get
			{
				return state;
			}
			set
			{
				state = value;
			}
		}

		public SHUnit Unit
		{
			get
			{
				return unit;
			}
		}

		public int Turns
		{
			get
			{
				return turns;
			}
			set
			{
				turns = value;
			}
		}

		public int Order
		{
			get
			{
				if (Group == null)
				{
					// An ungrouped unit logs an error with the unit's dump and falls back to 0
					// rather than throwing, so callers sorting by Order still run.
					Debug.LogError("Trying to read Order of ungrupped unit: " + unit.Dump());
					return 0;
				}
				return Group.Order;
			}
		}
	}
}
