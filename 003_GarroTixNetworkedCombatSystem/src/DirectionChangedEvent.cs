/*
 * Records a direction change for one unit as a result event. It stores only the unit's id, and
 * Unit looks that id up in Combat.Model on every read; the parameterless constructor leaves the id
 * at -1.
 */
using System;
using System.Runtime.Serialization;


namespace GarroTix.NetworkedCombatSystem
{
	[Serializable()]
	public class DirectionChangedEvent : BaseEvent, IResultEvent
	{
		
		#region Fields

		protected int unitId = -1;

		#endregion


		#region Constructors

		protected DirectionChangedEvent (SerializationInfo info, StreamingContext context) : base(info, context)
		{
			
		}
		
		public DirectionChangedEvent ()
		{

		}

		public DirectionChangedEvent (GameUnit unit)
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
