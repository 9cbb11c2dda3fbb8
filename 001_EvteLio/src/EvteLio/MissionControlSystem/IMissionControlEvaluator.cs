/*
 * A float expression value, arithmetic and comparison operators, and mission trigger points.
 */
namespace EvteLio.MissionControlSystem
{
	public interface IExpressionValue
	{
		float Value
		{
			get;
			set;
		}
		string ToString();
	}

	/// <summary>
	/// Values are fixed: None is 0, the default; 1 to 4 are arithmetic, 5 to 7 comparisons, and 8
	/// and 9 further tests.
	/// </summary>
	public enum Operator
	{
		None = 0,

		Add = 1,
		Subtract = 2,
		Multiply = 3,
		Divide = 4,

		Equal = 5,
		LessThan = 6,
		GreaterThan = 7,

        EqualTest = 8,
        NotEqual = 9
	}
	
	public enum TriggerType {
		OnMissionStart,
		OnSpaceMarineTurnStart,
		OnTyranidTurnStart,
		OnTurnsEnd,
		OnAfterAction,
		OnMove
	}
}
