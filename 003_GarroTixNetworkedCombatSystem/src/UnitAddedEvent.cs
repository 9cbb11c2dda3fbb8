/*
 * Result event carrying only a unit's id. Unit resolves it through Combat.Model on every read, and
 * the parameterless constructor leaves the id at -1.
 */
using System;
using System.Runtime.Serialization;


namespace GarroTix.NetworkedCombatSystem
{
	[Serializable()]
	public class UnitAddedEvent : BaseEvent, IResultEvent
	{
		
		#region Fields

		protected int unitId = -1;

		#endregion


		#region Constructors

		protected UnitAddedEvent (SerializationInfo info, StreamingContext context) : base(info, context)
		{
			
		}
		
		public UnitAddedEvent ()
		{

		}

		public UnitAddedEvent (GameUnit unit)
		{
			this.unitId = unit.Id;
		}

		#endregion


		#region Public

		public GameUnit Unit {
			get {
				return Combat.Model.GetUnit (unitId);
			}
		}

		#endregion

	}
}
