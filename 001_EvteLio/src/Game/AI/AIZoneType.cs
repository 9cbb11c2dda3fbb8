/*
 * AI zone kinds: none, a waiting zone or an attack zone.
 */
namespace Game.AI
{
	public enum AIZoneType
	{
		None,
		WaitingZone,
		AttackZone
	}
}
