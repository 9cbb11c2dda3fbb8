/*
 * Entity holding one float. A get delegate, when set, replaces the stored number on reads. A set
 * delegate decides what gets stored on writes. A change callback runs after each write. Serialize
 * and Deserialize carry the value as a one-element list.
 */
namespace EvteLio.MissionControlSystem
{
	using System.Collections.Generic;
	using static EvteLio.TXEditor.Events;

	public class EntityValue : Entity, IEntityValue
	{
		public delegate float CustomValueGetDelegate(EntityValue sender);
		public delegate float CustomValueSetDelegate(EntityValue sender, float value);
		
		public CustomValueSetDelegate CustomValueSet;
		public CustomValueGetDelegate CustomValueGet;

		protected float _value;
		
		// Editor Events:
		
		private OneParam _onValueChanged = new OneParam((object sender) => {});
        

		public EntityValue(string name)
			: base(name)
		{
			IsSerializable = false;
		}

		public EntityValue(string name, float value)
			: base(name)
		{
			_value = value;
			IsSerializable = false;
		}

		public override List<object> Serialize()
		{
			if (!IsSerializable) {
				return null;
			}
			object obj = new object();
			obj = Value;
			return new List<object>() {obj};
		}
		
		public override void Deserialize(List<object> data)
		{
			// data[0] must be a boxed float; the cast throws for other boxed types such as double.
			Value = (float)data[0];
		}

		public virtual float Value {
			get {
				if (CustomValueGet == null) {
					return _value;
				}
				return CustomValueGet(this);
			}
			set {
				// The set delegate's return value is what gets stored. OnValueChanged runs on
				// every write, even when the number is the same.
				if (CustomValueSet == null) {
					_value = value;
				}
				else {
					_value = CustomValueSet(this, value);
				}
				OnValueChanged(this);
			}
		}
		

		#region OnValueChanged
		
		public OneParam OnValueChanged
		{
			get {
				return _onValueChanged;
			}
			set {
				_onValueChanged = value;
			}
		}
		
		#endregion


	}
}
