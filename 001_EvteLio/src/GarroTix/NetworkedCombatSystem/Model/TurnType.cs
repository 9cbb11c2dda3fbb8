/*
 * Turn kinds: left, right, half turn, forward or none.
 */
namespace GarroTix.NetworkedCombatSystem.Model
{
	public enum TurnType {
		Left,
		Right,
		Turn180,
		Forward,
		None
	}
}
