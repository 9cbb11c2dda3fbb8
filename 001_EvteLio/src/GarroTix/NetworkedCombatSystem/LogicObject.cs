using System;
using System.Runtime.Serialization;
using EvteLio.SpaceHulk.Actions;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem
{
	[Serializable]
	public abstract class LogicObject:ISerializable
	{		
		/// <summary>
		/// The unit argument is ignored.
		/// </summary>
		public LogicObject(SHUnit unit)
		{
		}
		
		protected LogicObject(SerializationInfo info, StreamingContext context) {
            SerializationHelper.Deserialize(this, info, context);
        }
		
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
        	SerializationHelper.Serialize(this, info, context);
		}
				
		/// <summary>
		/// Base hook that does nothing. Subclasses override it as needed.
		/// </summary>
		public virtual void AfterAction()
		{
		}
	
		/// <summary>
		/// By default nothing can be attacked, so Attack returns null.
		/// </summary>
		public virtual AttackEvent Attack(SHUnit attacker, SHWeapon weapon)
		{
			return null;
		}
	
		public virtual bool IsAttackable(SHWeapon weapon)
		{
			return false;
		}
	}
	
}
