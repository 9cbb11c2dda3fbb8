/*
 * Implements a deployable sentry-gun kit plus a small holder for a direction and an attack count.
 * GetAvailableTiles offers line-of-sight tiles within deploy range that pass several checks.
 * Activate then spends the kit's AP cost and drops the gun as an object unit on the chosen tile.
 * It makes the dropped object unpickable, gives it fixed life, puts it in overwatch and records an
 * activation event for the combat resolver.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using UnityEngine;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem;
using GarroTix.SaveGameSystem;

namespace GarroTix.NetworkedCombatSystem
{
    [Serializable]
    public class TarantulaSentryGun : SHKit, ISerializable
    {
        /// <summary>
        /// Deserialization constructor; all state is restored by the base class.
        /// </summary>
        protected TarantulaSentryGun(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public TarantulaSentryGun(WeaponKit kit)
            : base(kit)
        {
        }

        public override int ApCost
        {
            get { return GameConstants.TarantulaSentryAPCost; }
        }

        public override bool Activate(TileModel tile, out object result, params object[] specialArguments)
        {
            SHTileModel shTile = tile as SHTileModel;
            SHUnit unitKit = GetUnit();
            // AP is removed before the drop, and Activate itself does not check whether enough AP
            // remains.
            unitKit.RemoveAP(ApCost);
            SHUnit obstacle = unitKit.DropObject(this, shTile, unitKit.Direction);

            obstacle.Pickable = false;
            // The dropped object is made unpickable first, so the tile's object blocking is
            // recalculated with its final state.
            obstacle.SafeTile.RecalculateObjectBlocks();
            obstacle.Life = GameConstants.TarantulaSentryGunLifes;
            obstacle.OverwatchMode = true;

            // Queues the activation for the resolver's result events, since the out result is
            // always null.
            Combat.ActionResolver.ResultEvents.Add(new ObjectUnitActivatedEvent(unitKit, obstacle));
            result = null;
            return true;
        }

        public override ArrayList GetAvailableTiles()
        {
            var standardTiles = new ArrayList();
            SHUnit unitKit = GetUnit();
            // A unit short on AP gets an empty list rather than an error, so no target tiles are
            // offered.
            if (unitKit.AP < ApCost) return standardTiles;
            var allVisibleTiles = SHUnit.GetLoSTiles(unitKit, unitKit.SafeTile, GameConstants.TarantulaSentryGunDeployRange, null);
            // A tile is kept only if it is empty, holds no object unit, is not flamed, is a game
            // tile and has no door.
            foreach (SHTileModel tile in allVisibleTiles)
            {
                if (!tile.IsEmpty())
                {
                    continue;
                }
                if (tile.ObjectUnit != null)
                {
                    continue;
                }
                if (tile.Flamed)
                {
                    continue;
                }
                if (!tile.IsGame)
                {
                    continue;
                }
                var door = tile.GetDoor();
                if (door != null)
                {
                    continue;
                }
                standardTiles.Add(tile);
            }
            return standardTiles;
        }
    }

    public class VolatileInfo
    {
        public VolatileInfo()
        {
        }

        private int volatileAttacks;
        /// <summary>
        /// A new instance faces South with zero attacks until set.
        /// </summary>
        private UnitDirections8 unitDirections8 = UnitDirections8.South;

        public UnitDirections8 TargetDirections8
        {
            get { return unitDirections8; }
            set { unitDirections8 = value; }
        }

        public int VolatileAttacks
        {
            get { return volatileAttacks; }
            set { volatileAttacks = value; }
        }
    }
}
