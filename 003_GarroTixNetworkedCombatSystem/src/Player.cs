/*
 * Holds one combat participant: id, network id, name, label, faction, controller kind, outcome
 * flags and a count of extra turns, all serialized through SerializationHelper. The Won and Lost
 * setters keep both flags from being true at once. GetRelation, BelongsToMe and
 * BelongsToMyNetworkClient classify the player against the local client. In single-player combat
 * they decide by faction alone, with Faction1 as the local side, or they treat every player as
 * local. In networked combat they compare ids, factions and network ids with the client's own
 * player and Combat.NodeId.
 */
using System;
using System.Runtime.Serialization;

namespace GarroTix.NetworkedCombatSystem {
/// <summary>
/// Описывает текущего игрока
/// </summary>

[Serializable]
public class Player : ISerializable
{

   // -------------- СЕРИАЛИЗАЦИЯ  -------------- ///

   protected Player( SerializationInfo info, StreamingContext context)
   {
     SerializationHelper.Deserialize( this, info, context);
   }

   public Player() {}

   public Player( int id, string name, UnitFaction fact, UnitControllerType ctrl, string label, string networkId)
   {
     this.id = id;
     this.name = name;
     this.faction = fact;
     this.controller = ctrl;
     this.label = label;
     this.networkId = networkId;
   }

   public void GetObjectData( SerializationInfo info, StreamingContext context)
   {
     SerializationHelper.Serialize( this, info, context);
   }

      // -------------- РЕАЛИЗАЦИЯ  -------------- ///

   protected int                id = -1;
   protected string             networkId = "";

   protected string             name = "";

   protected string             label = "";

   protected bool               won = false;
   protected bool               lost = false;
   /// <summary>
   /// TurnController.SwitchToNextTurn reads this and decrements it: while it is above zero, the
   /// same player keeps the turn and one extra turn is used up.
   /// </summary>
   protected int                extraTurns = 0;

   protected UnitFaction        faction = UnitFaction.None;
   protected UnitControllerType controller = UnitControllerType.None;

   public      string           Label
   {
     get { return label;}
     set { label = value; }
   }

   public      string           Name
   {
     get { return name; }
     set { name = value; }
   }


   public      UnitControllerType Controller => controller;

   public      UnitFaction        Faction => faction;
   
   public      bool               Lost
   {
     get { return lost; }
     set 
         { 
           // Setting true clears Won, and setting false leaves Won as it was.
           lost = value;
           if( lost)
             won = false;
         }
   }

   public      bool               Won 
   {
     get { return won; }
     set 
     { 
        // Setting true clears Lost, and setting false leaves Lost as it was.
        won = value;
        if( won)
          lost = false;
     }
   }

   public      int                Id => id;

   public      string             NetworkId
   {
     get { return networkId; }
     set { networkId = value; }
   }

   public      int                ExtraTurns
   {
     get { return extraTurns; }
     set { extraTurns = value; }
   }


         // ------------------ МЕТОДЫ ---------------------- //

   // получить отношение игрока к игроку клиента
   public PlayerRelation GetRelation()
   {
      if( Combat.CombatType == CombatTypes.Single)
      {
        if( faction == UnitFaction.Faction1)
          return PlayerRelation.Me;
        else
          return PlayerRelation.Enemy;
      }

     // In networked combat a local player must exist, because its Id is read without a null check.
     Player myPlayer = Combat.PlayerManager.GetMyNetworkPlayer();

     if( this.Id == myPlayer.Id)
       return PlayerRelation.Me;

     // A different player in the same faction counts as an ally: two players on Faction2 see each
     // other as Friend.
     if( faction == myPlayer.Faction)
       return PlayerRelation.Friend;

     return PlayerRelation.Enemy;
   }


   // Этот игрок относится к группе игроков клиента?
   public bool BelongsToMe()
   {
      if( Combat.CombatType == CombatTypes.Single)
      {
        return Faction == UnitFaction.Faction1;
      }

      return BelongsToMyNetworkClient();
   }

   // Этот игрок(любой) контролируется этим клиентом?
   public bool BelongsToMyNetworkClient()
   {
      // In single-player combat every player, enemies included, counts as controlled by this
      // client.
      if( Combat.CombatType == CombatTypes.Single)
        return true;

      // In networked combat an AI player is never local, even if its NetworkId equals the node id.
      if( Controller == UnitControllerType.AI)
        return false;

      return this.NetworkId == Combat.NodeId;
   }


}

}
