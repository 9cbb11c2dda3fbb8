/*
 * Square tile that uses GridModel's Manhattan step distance and straight-line point distance; it
 * keeps the base GetNeighbours, which returns null.
 */
using UnityEngine;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem
{
    public class SquareTileModel : TileModel, ITile
    {
        public SquareTileModel()
        {
        }

        public override int Distance(TileModel tile)
        {
            return GridModel.SquareDistance(this, tile);
        }

        public override double PointDistance(TileModel tile)
        {
            return GridModel.SquarePointDistance(this, tile);
        }

    }
}
