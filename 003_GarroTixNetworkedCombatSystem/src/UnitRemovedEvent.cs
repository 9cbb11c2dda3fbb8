/*
 * Result event carrying only a unit's id, which Unit resolves through Combat.Model on every read.
 * The parameterless constructor leaves the id at -1.
 */
using System.Runtime.Serialization;


namespace GarroTix.NetworkedCombatSystem
{
	[System.Serializable]
	public class UnitRemovedEvent : BaseEvent, IResultEvent
	{
		
		#region Fields

		protected int unitId = -1;

		#endregion


		#region Constructors

		protected UnitRemovedEvent (SerializationInfo info, StreamingContext context) : base(info, context)
		{
			
		}
		
		public UnitRemovedEvent ()
		{

		}

		public UnitRemovedEvent (GameUnit unit)
		{
			this.unitId = unit.Id;
		}

		#endregion


		#region Public

		/// <summary>
		/// Returns the stored id without a model lookup.
		/// </summary>
		public int UnitId {
			get {
				return unitId;
			}
		}

		public GameUnit Unit {
			get {
				return Combat.Model.GetUnit (unitId);
			}
		}

		#endregion

	}
}
