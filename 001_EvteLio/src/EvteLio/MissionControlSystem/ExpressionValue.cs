/*
 * Numeric constant operand; ToString prints the stored float.
 */
namespace EvteLio.MissionControlSystem
{
	public class ExpressionValue : IExpressionValue
	{
		public ExpressionValue()
		{
		}

		public float Value { get; set; }

		public override string ToString()
		{
			return Value.ToString();
		}
	}
}
