using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GarroTix.NetworkedCombatSystem
{
    /// <summary>
    /// The players of the combat in turn order, and who has won or lost.
    /// </summary>
    [Serializable]
    public class PlayerManager : ISerializable
    {
        [CustomSerialized]
        protected List<Player> players = new List<Player>();

        protected PlayerManager(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Deserialize(this, info, context);
            players = SerializationHelper.DeserializeList<Player>(info, "players");
        }

        public PlayerManager()
        {
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Serialize(this, info, context);
            SerializationHelper.SerializeList<Player>(info, "players", players);
        }

        public List<Player> Players
        {
            get { return players; }
        }

        /// <summary>
        /// The list order is the turn order.
        /// </summary>
        public void SetPlayers(List<Player> players)
        {
            this.players = players;
        }

        public Player GetPlayerById(int id)
        {
            return players.Find(p => p.Id == id);
        }

        /// <summary>
        /// The first player of the faction.
        /// </summary>
        public Player GetPlayerByFaction(UnitFaction faction)
        {
            return players.Find(p => p.Faction == faction);
        }

        public Player GetPlayerByNetworkId(string networkId)
        {
            return players.Find(p => p.NetworkId == networkId);
        }

        /// <summary>
        /// The first player this network client controls.
        /// </summary>
        public Player GetMyNetworkPlayer()
        {
            return players.Find(p => p.BelongsToMyNetworkClient());
        }

        /// <summary>
        /// The first player on this client's side.
        /// </summary>
        public Player GetMyPlayer()
        {
            return players.Find(p => p.BelongsToMe());
        }

        public void SetPlayerWon(Player player)
        {
            player.Won = true;
        }

        public void SetPlayerLost(Player player)
        {
            player.Lost = true;
        }

        public Player GetWinner()
        {
            return players.Find(p => p.Won);
        }

        public Player GetLoser()
        {
            return players.Find(p => p.Lost);
        }
    }
}
