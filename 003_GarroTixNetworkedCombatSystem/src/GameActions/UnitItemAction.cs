/*
 * Uses an item held by a unit. The action records the unit id and the item id. Execute checks in
 * turn that the unit may act, that it has enough AP for the cost, and that it still holds the
 * item, and it adds an ActionIllegalEvent and stops at the first check that fails. AP is deducted
 * only when Activate reports success.
 */
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;
using System.Runtime.Serialization;
using System;

namespace GarroTix.NetworkedCombatSystem.GameActions {
/// <summary>
/// Класс действия "Выбрать предмет"
/// </summary>

[Serializable]
public class UnitItemAction : BaseAction
{
   // -------------- СЕРИАЛИЗАЦИЯ  -------------- ///

   protected UnitItemAction(SerializationInfo info, StreamingContext context) : base( info, context)
   {
   }


   // -------------- РЕАЛИЗАЦИЯ  -------------- ///

   protected int  unitId = -1;     // Юнит, на которого был нажат предмет.
   protected string itemId = "";   // Предмет, на который был нажат.

   public UnitItemAction( GameUnit unit, UnitItem item) : base( unit.OwnerId)
   {
     unitId = unit.Id;
     itemId = item.Id;
   }

   /// <summary>
   /// The cost is a fixed 2 for any unit: a unit with 1 AP is rejected, and one with 3 AP has 1
   /// left after a successful use.
   /// </summary>
   public static int GetCost( GameUnit unit)
   {
      return 2;
   }



   public override GameUnit Unit => Combat.Model.GetUnit( unitId);


   // -------------------  МЕТОДЫ  ------------------------- //

   public override void Execute()
   {
     GameUnit unit = Unit;

     if( !unit.CanGo())
     {
        resultEvents.Add ( new ActionIllegalEvent());
        return;
     }

     int cost = GetCost( unit);

     if( cost > unit.AP)
     {
        resultEvents.Add ( new ActionIllegalEvent());
        return;
     }

     UnitItem item = unit.Container.GetObject( itemId);

     if( item == null)
     {
        resultEvents.Add ( new ActionIllegalEvent());
        return;
     }

     object outValue;
     // Activate gets a null first argument and the shared result list, so any events it raises go
     // into the same list as this action's own.
     bool success = item.Activate( null, out outValue, resultEvents);

     if( success)
       unit.RemoveAP( cost);
     else
       resultEvents.Add ( new ActionIllegalEvent());
   }
}

}
