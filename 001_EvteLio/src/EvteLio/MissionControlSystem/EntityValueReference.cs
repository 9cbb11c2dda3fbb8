/*
 * Expression operand that looks up Path through MissionControlManager.Instance on every read and
 * write, so it uses whichever entity sits there at that moment.
 */
namespace EvteLio.MissionControlSystem
{
	public class EntityValueReference : IExpressionValue
	{
		public EntityValueReference() { }

		public float Value
		{
			get
			{
				return GetEntity().Value;
			}
			set
			{
				GetEntity().Value = value;
			}
		}

		public string Path { get; set; }

		private IEntityValue GetEntity()
		{
			return MissionControlManager.Instance.GetEntity(Path) as IEntityValue;
		}

		public override string ToString()
		{
			return Path;
		}
	}
}
