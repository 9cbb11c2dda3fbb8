/*
 * Exposes a level door's state as four boolean child entities whose getters and setters read and
 * write an SHDoor held by the SHModel singleton. When SHModel.Instance is null at construction the
 * children are still added but no hooks are attached, so they keep plain values. The door is found
 * by this entity's Name on first use and its Id cached.
 */
using UnityEngine;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

namespace EvteLio.MissionControlSystem 
{
	public class DoorEntity : Entity 
	{
		public BoolEntity Opened = new BoolEntity("Opened");
		public BoolEntity Jammed = new BoolEntity("Jammed");
		public BoolEntity Destroyed = new BoolEntity("Destroyed");
		public BoolEntity Sealed = new BoolEntity("Sealed");

		/// <summary>
		/// -1 marks that the door's Id has not been looked up yet.
		/// </summary>
		private int doorId = -1;
		
		public DoorEntity (string id) :  base(id) 
		{
			this.AddChild(Opened);
			this.AddChild(Jammed);
			this.AddChild(Destroyed);
			this.AddChild(Sealed);
			
			if (SHModel.Instance == null)
				return;

			// Destroyed gets only a getter, so it mirrors Crashed and has no setter that reaches
			// the door.
			Destroyed.CustomValueGet = delegate(EntityValue sender) {
				return Door.Crashed ? 1 : 0;
			};
			Jammed.CustomValueGet = delegate(EntityValue sender) {
				return Door.Jammed ? 1 : 0;
			};
			Opened.CustomValueGet = delegate(EntityValue sender) {
				return Door.Opened ? 1 : 0;
			};
			Sealed.CustomValueGet = delegate(EntityValue sender) {
				return Door.Sealed ? 1 : 0;
			};
			// Only exactly 1 sets the flag; any other value clears it, for example 0.5 gives
			// false.
			Jammed.CustomValueSet = delegate(EntityValue sender, float value) {
				if (value == 1)
					Door.Jammed = true;
				else
					Door.Jammed = false;
				return value;
			};
			Opened.CustomValueSet = delegate(EntityValue sender, float value) {
				if (value == 1)
					Door.Opened = true;
				else
					Door.Opened = false;
				return value;
			};
			Sealed.CustomValueSet = delegate(EntityValue sender, float value) {
				if (value == 1)
					Door.Sealed = true;
				else
					Door.Sealed = false;
				return value;
			};
		}
		
		/// <summary>
		/// The first access resolves Name to a door Id and caches it; every access then fetches the
		/// object by that Id, and the as cast gives null when it is not an SHDoor.
		/// </summary>
		SHDoor Door 
		{
			get {
				if (doorId < 0)
					doorId = SHModel.Instance.GetDoorByClientId(this.Name).Id;
				return SHModel.Instance.GetLevelObject(this.doorId) as SHDoor;	
			}
		}
	}
}
