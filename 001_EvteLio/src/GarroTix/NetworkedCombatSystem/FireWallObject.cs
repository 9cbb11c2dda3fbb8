/*
 * A wall the full size of the grid starts just outside it, on the side opposite its move
 * direction. It then sweeps across one step each time OnMissionPhaseEnds has been called period
 * times. Its position is the top-left corner of an M by N rectangle in tile coordinates, with M
 * and N taken from the grid when it is constructed. Each move records a FireWallMovedEvent with
 * the old corner, burns every unit on a covered tile and adds the attack events, then recalculates
 * blocking on every tile. If anything was burned, the turn controller reselects a unit.
 */
using System.Runtime.Serialization;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem
{
	[System.Serializable]
   public class FireWallObject : ISerializable
   {
      protected UnitDirections moveDirection;
      protected int period;

      protected int iPos;
      protected int jPos;

      protected int m;
      protected int n;

      /// <summary>
      /// Counts calls since the last move and is reset to zero on each move.
      /// </summary>
      protected int counter;

      protected FireWallObject(SerializationInfo info, StreamingContext context)
      {
         SerializationHelper.Deserialize(this, info, context);
      }

      public FireWallObject(UnitDirections moveDirection, int period)
      {
         this.moveDirection = moveDirection;
         this.period = period;
         this.counter = 0;

         InitCoordinates();
      }

      public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
      {
         SerializationHelper.Serialize(this, info, context);
      }

      public int IPos { get { return iPos; } }

      public int JPos { get { return jPos; } }

      public int M { get { return m; } }

      public int N { get { return n; } }

      public UnitDirections MoveDirection { get { return moveDirection; } }

      /// <summary>
      /// South, North and None return the grid's M size, East and West return N.
      /// </summary>
      public int GetWallLength()
      {
         if (moveDirection == UnitDirections.South || moveDirection == UnitDirections.North || moveDirection == UnitDirections.None)
         {
            return m;
         }
         else
         {
            return n;
         }
      }

      public void OnMissionPhaseEnds()
      {
         // With period 3 the wall moves on the third, sixth and ninth call. A period of 1 or less
         // moves it on every call.
         counter += 1;
         if (counter < period)
         {
            return;
         }

         counter = 0;
         int oldPosI = iPos;
         int oldPosJ = jPos;

         int stepI;
         int stepJ;
         GridLogic.GetStepInDirection(moveDirection, out stepI, out stepJ);

         iPos += stepI;
         jPos += stepJ;

         // The move event is added before any burn events, so consumers see the move first.
         Combat.ActionResolver.ResultEvents.Add(new FireWallMovedEvent(oldPosI, oldPosJ));

         bool needTurnRefresh = false;
         foreach (SHTileModel t in SHModel.Instance.Grid.Tiles)
         {
            if (IsTileAffected(t) && !t.IsEmpty())
            {
               SHUnit unit = t.Unit;

               AttackEvent ev;
               AttackHelper.BurnUnit(unit, true, out ev);
               Combat.ActionResolver.ResultEvents.Add(ev);
               needTurnRefresh = true;
            }
            // Blocks are recalculated for every tile, covered or not, because the wall's coverage
            // has just changed.
            t.RecalculateObjectBlocks();
         }

         if (needTurnRefresh)
         {
            SHTurnController.Instance.SelectUnit();
         }
      }

      public bool IsTileAffected(SHTileModel tile)
      {
         // The rectangle is half-open. With the corner at (-7, 0) and M = 8, only row 0 is
         // covered.
         return tile.IPos >= IPos && tile.JPos >= JPos && tile.IPos < iPos + m && tile.JPos < jPos + n;
      }

      private void InitCoordinates()
      {
         m = SHModel.Instance.Grid.M;
         n = SHModel.Instance.Grid.N;

         int oppositeStepI;
         int oppositeStepJ;
         GridLogic.GetStepInDirection(TileModel.GetOppositeDirection(moveDirection), out oppositeStepI, out oppositeStepJ);

         // With an opposite step of (-1, 0) and M = 8, iPos starts at -8, so the rectangle covers
         // rows -8 to -1. That is entirely off the grid, and nothing burns until the first move.
         iPos = m * oppositeStepI;
         jPos = n * oppositeStepJ;
      }
   }
}
