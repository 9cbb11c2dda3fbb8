/*
 * Records a turn passing from one player to another as a result event, together with a forced
 * flag. It stores only the two player ids, and OldPlayer and NewPlayer look them up through
 * Combat.PlayerManager on every read.
 */
using System;
using System.Runtime.Serialization;


namespace GarroTix.NetworkedCombatSystem
{
	[Serializable()]
	public class NextTurnEvent : BaseEvent, IResultEvent
	{

		#region Fields

		/// <summary>
		/// Both ids stay at -1 after the parameterless constructor until the setters assign them.
		/// </summary>
		protected int oldPlayerId = -1;

		protected int newPlayerId = -1;

		protected bool forced = false;

		#endregion


		#region Constructors

		protected NextTurnEvent (SerializationInfo info, StreamingContext context) : base(info, context)
		{
			
		}
		
		public NextTurnEvent ()
		{

		}

		/// <summary>
		/// Reads only Id from each player, so both arguments must be non-null.
		/// </summary>
		public NextTurnEvent (Player oldPlayer, Player newPlayer, bool forced)
		{
			this.oldPlayerId = oldPlayer.Id;
			this.newPlayerId = newPlayer.Id;
			this.forced = forced;
		}

		#endregion


		#region Accessors

		public int OldPlayerId {
			get {
				return oldPlayerId;
			}
			set {
				oldPlayerId = value;
			}
		}

		public int NewPlayerId {
			get {
				return newPlayerId;
			}
			set {
				newPlayerId = value;
			}
		}

		public bool Forced {
			get {
				return forced;
			}
			set {
				forced = value;
			}
		}

		public Player OldPlayer {
			get {
				return Combat.PlayerManager.GetPlayerById (oldPlayerId);
			}
		}

		public Player NewPlayer {
			get {
				return Combat.PlayerManager.GetPlayerById (newPlayerId);
			}
		}

		#endregion

	}
}
