/*
 * Serializable phase base whose fields are persisted through SerializationHelper, with
 * MoveActionView as the default action view type unless a subclass overrides it.
 */
using System;
using System.Runtime.Serialization;

using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem.Model.Phases {
	[Serializable]
	public class BasePhase : ISerializable, IModelPhase {		
		protected BasePhase(SerializationInfo info, StreamingContext context) {
            SerializationHelper.Deserialize(this, info, context);
        }

		public BasePhase() {
		}
		
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
        	SerializationHelper.Serialize(this, info, context);
		}
		
		public virtual Type DefaultActionViewType {
			get {
				return typeof(MoveActionView);
			}
		}
	}
}
