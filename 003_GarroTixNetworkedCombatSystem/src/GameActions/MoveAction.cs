/*
 * Describes a request to move a unit to a tile. It keeps only the unit and tile ids and looks them
 * up through Combat.Model on each access, and the sender is the unit's owner. Execute here only
 * adds an ActionIllegalEvent to the shared result list, so a different outcome needs an override.
 */
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;
using System;
using System.Runtime.Serialization;

namespace GarroTix.NetworkedCombatSystem.GameActions {


/// <summary>
/// Класс действия "Движение".
/// </summary>

[Serializable]
public class MoveAction : BaseAction
{

     // -------------- СЕРИАЛИЗАЦИЯ  -------------- ///

   protected MoveAction(SerializationInfo info, StreamingContext context) : base( info, context)
   {
   }

     // -------------- РЕАЛИЗАЦИЯ  -------------- ///

   protected int unitId = -1;
   protected int tileId = -1;    

   [NonSerialized]
   protected string stopTileLabel = "";

   [NonSerialized]
   protected int targetUnitId = -1; // Юнит, с которым соединились в результате движения.
    
   public MoveAction( GameUnit unit, TileModel tile) :
     this( unit, tile, "")
   {}

   public MoveAction( GameUnit unit, TileModel tile, string stopTileLabel) : base( unit.OwnerId)
   {
     unitId = unit.Id;
     tileId = tile.Id;
     StopTileLabel = stopTileLabel;
   }


   public override GameUnit Unit => Combat.Model.GetUnit( unitId);

   public TileModel Tile => Combat.Model.Grid.GetTile( tileId);

   public int TileId => tileId;

   public GameUnit TargetUnit
   {
     get  
     {
        // -1 means no unit was joined during the move, and the getter then returns null.
        if( targetUnitId == -1)
          return null; 
        // This looks the unit up through GameModel.Instance, while Unit uses Combat.Model.
        return GameModel.Instance.GetUnit( targetUnitId); 
     }
     // A null value throws here because value.Id is read, so this setter cannot put the target
     // back to -1.
     set { targetUnitId = value.Id; }
   }


   public string StopTileLabel
   { 
     get { return stopTileLabel; }   
     set { stopTileLabel = value;}
   }

   public override void Execute()
   {
     resultEvents.Add( new ActionIllegalEvent());
   }

}

}
