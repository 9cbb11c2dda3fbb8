/*
 * Holds five public cheat switches, each false until a caller sets it.
 */
namespace GarroTix.NetworkedCombatSystem.Model
{
	public class GameCheats
	{
		public bool CloseWin;
		public bool NoJam;
		public bool AlwaysHit;
		public bool Malfunction;
		public bool DevilCommander;
		
		public GameCheats ()
		{
		}
	}
}
