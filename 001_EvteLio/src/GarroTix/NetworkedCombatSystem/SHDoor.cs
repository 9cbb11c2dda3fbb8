/*
 * Door object whose open, crashed and sealed flags decide whether it blocks line of sight and
 * movement, with jam flags limiting whether it can be operated. Units toggle it through Use, and
 * Open and Close both require CanOpenClose; closing a door that allows sealing also seals it.
 * Weapons crash it via Destroy, gated by CanBeAttacked, which checks the weapon's door mode and
 * per-faction permissions, and CheckOverwatchAttacksOnMe lets each eligible overwatching unit fire
 * at it. The constructor, Open, Close and Destroy refresh blocking through UpdateBlockages; the
 * property setters do not.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

using GarroTix.NetworkedCombatSystem.Model;
using Game.Model.Actions;

using GarroTix.Achievements;

namespace GarroTix.NetworkedCombatSystem
{
	[Serializable]
	public class SHDoor : LevelObject, ISerializable
	{
		protected bool jammed;
		/// <summary>
		/// Jam from flame, kept apart from the regular jam so the two can be set and cleared
		/// separately.
		/// </summary>
		protected bool jammedFlame;
		protected bool crashed;

		protected bool opened;
		protected bool doorSealed;
		protected bool sealingAllowed;
		protected bool attackMarinesAllowed = true;
		protected bool attackGenestealersAllowed = true;

		protected SHUnit destroyer;
		
		protected bool discovered;
		
		public static readonly int DiscoveryDistance = 5;

		protected SHDoor(SerializationInfo info, StreamingContext context):base(info, context) {
			
		}

		public SHDoor(bool opened, bool jammed, bool crashed, bool attackMarinesAllowed, bool attackGenestealersAllowed, bool doorSealed, bool sealingAllowed) {
			this.opened = opened;
			this.jammed = jammed;
			this.crashed = crashed;
			this.AttackMarinesAllowed = attackMarinesAllowed;
			this.AttackGenestealersAllowed = attackGenestealersAllowed;
			this.doorSealed = doorSealed;
			this.sealingAllowed = sealingAllowed;
			this.discovered = false;
			
			UpdateBlockages();
		}
		
		public SHUnit Destroyer {
			get {
				return destroyer;
			}
		}

		public bool Crashed {
			get {
				return crashed;
			}
		}

		/// <summary>
		/// Reads true for either jam kind, but the setter touches only the regular jam, so setting
		/// false leaves a flame jam in place.
		/// </summary>
		public bool Jammed {
			get {
				return jammed || jammedFlame;
			}
			set {
				jammed = value;
			}
		}

		public bool Opened {
			get {
				return opened;
			}
			set {
				opened = value;
			}
		}

		public bool Sealed {
			get {
				return doorSealed;
			}
			set {
				doorSealed = value;
			}
		}

		public bool SealingAllowed {
			get {
				return sealingAllowed;
			}
		}
		
		public SHTileModel Tile {
			get { return base.Tile as SHTileModel; }
		}
		
		public bool AttackGenestealersAllowed {
			get {
				return attackGenestealersAllowed;
			}
			set {
				attackGenestealersAllowed = value;
			}
		}
		
		public bool AttackMarinesAllowed {
			get {
				return attackMarinesAllowed;
			}
			set {
				attackMarinesAllowed = value;
			}
		}		
		
		public bool Discovered {
			get {
				return discovered;
			}
			set {
				discovered = value;
			}
		}
		
		/// <summary>
		/// Blocking follows this rule: a door blocks when it is closed and not crashed, or whenever
		/// it is sealed; an open but sealed door still blocks, while a crashed closed door does
		/// not.
		/// </summary>
		void UpdateBlockages()
		{
			if ((!opened && !crashed)||(doorSealed))
			{
				blockLOS = true;
				blockMovement = true;
			}
			else
			{
				blockLOS = false;
				blockMovement = false;
			}
			// Tile blocks are recomputed only when the door is placed (IsFree false).
			if (!IsFree()) Tile.RecalculateObjectBlocks();
		}

		public override bool Use(GameUnit unit) {

			if (!CanOpenClose()) return false;

			// Use toggles: an open door is closed, a closed door opened.
			if (opened)
				return Close();
			else
				return Open();
		}

		public bool CanOpenClose() {
			return !Jammed && !crashed && !doorSealed;
		}
		
		private bool CanAttack(SHWeapon weapon)
		{
			if (weapon == null) return false;
			if (weapon.DestroyDoors == WeaponKitStatsBase.DestroyDoorsMode.Never) return false;
			// Sealed doors need a door mode other than Normal (and other than Never).
			if (Sealed && weapon.DestroyDoors == WeaponKitStatsBase.DestroyDoorsMode.Normal) return false; // sealed doors require 'damaged' door atack
			
			// Open or crashed doors are never valid targets.
			if (Opened || Crashed) return false;
			
			return true;
		}
		
		public bool CanBeAttacked(SHUnit unit, SHWeapon weapon)
		{
			if (!CanAttack(weapon)) return false;
			// Per-faction permissions are checked after the weapon rules; units of other factions
			// skip both checks.
			if (unit.Faction == UnitFaction.Faction1 && !AttackMarinesAllowed) return false;
			if (unit.Faction == UnitFaction.Faction2 && !AttackGenestealersAllowed) return false;
			return true;
		}

		public override bool CanBeUsed(GameUnit gameUnit, UnitDirections dir) {

			if (!CanOpenClose()) return false;

			SHUnit unit = gameUnit as SHUnit;

			// Tile must pass IsEmpty and hold no object unit; an open door also cannot be closed
			// while the tile has a move-blocking object or flame.
			if (!Tile.IsEmpty()) return false;

			if (Tile.ObjectUnit != null) return false;

			if (opened && Tile.MoveBlockedByObject) return false;
			if (opened && Tile.Flamed) return false;
			
			// Faction2 units may not use doors that allow sealing.
			if (sealingAllowed && gameUnit.Faction == UnitFaction.Faction2) return false;			

			if (unit.IsFree()) return false;			
			
            if (tileId == unit.SafeTileId) return false; // same tile as unit 
			
			ArrayList neighbours;

			// Blips may use a door on any neighbouring tile; other units only on one of their
			// three facing tiles.
			if (unit.ClassID == UnitClassID.Blip)
				neighbours = unit.SafeTile.GetNeighbours();
			else neighbours = unit.Get3FacingTiles();

			if (!neighbours.Contains(Tile)) return false;
			
			// Final check that the unit's tile can reach the door tile with no access flags.
			if (unit.SafeTile.IsAccessible(Tile, TileAccessFlags.None)) return true;
								
			return false;
		}
		
		/// <summary>
		/// Planning overload: judges use from a given tile and direction instead of the unit's
		/// position, and skips the IsFree and accessibility checks.
		/// </summary>
		public bool CanBeUsed(SHUnit gameUnit, UnitDirections dir, SHTileModel fromTile) 
		{			
			if (!CanOpenClose()) return false;

			if (!Tile.IsEmpty()) return false;

			if (Tile.ObjectUnit != null) return false;

			if (opened && Tile.MoveBlockedByObject) return false;
			if (opened && Tile.Flamed) return false;
			
			if (sealingAllowed && gameUnit.Faction == UnitFaction.Faction2) return false;			

            if (tileId == fromTile.Id) return false; // same tile as unit 
			
			ArrayList neighbours;			

			if (gameUnit.ClassID == UnitClassID.Blip)
				neighbours = fromTile.GetNeighbours();
			else
				neighbours = fromTile.Get3FacingTiles(dir);

			if (!neighbours.Contains(Tile)) return false;			
			
			return true;
		}

		public bool Open() {
			if (!CanOpenClose()) return false;

			if (opened) return false;

			opened = true;			

			UpdateBlockages();
			return true;
		}

		public bool Close() {
			if (!CanOpenClose()) return false;

			if (!opened) return false;

			opened = false;
			// Closing a sealable door seals it, after which CanOpenClose is false.
			if (sealingAllowed) doorSealed = true;

			UpdateBlockages();
			return true;
		}

		public bool Destroy(SHUnit destroyer, SHWeapon weapon) {
			if (!CanBeAttacked(destroyer, weapon)) return false;
			// The crash and blockage update happen before the destroyer is recorded.
			crashed = true;			
			UpdateBlockages();
			
			this.destroyer = destroyer;
			
			return true;
		}

		public bool JamFlame() {
			// Sealed, already jammed (either kind) or crashed doors cannot be flame-jammed.
			if (Sealed || Jammed || crashed) return false;
			jammedFlame = true;			
			return true;
		}

		public bool UnjamFlame() {
			// Requires Jammed to be true but clears only the flame jam, so a regular jam stays in
			// place while true is returned.
			if (Sealed || !Jammed || crashed) return false;
			jammedFlame = false;			
			return true;
		}
		
		public bool IsSustainedByCurrentUnit()
		{
			if (crashed) return false;
			if (Sealed) return false;
			
			SHUnit unit = SHTurnController.Instance.GetCurrentUnit();
			
			// Only a current Faction1 unit can sustain fire on the door.
			if (unit == null || unit.Faction != UnitFaction.Faction1) return false;

			object h = unit.GetSustainedFireObject();
			if (h == this) // the userunit has set sustained fire on the door
				return true;
			else return false;
		}
		
		/// <summary>
		/// Checks the overwatch attacks on this door.
		/// </summary>
		/// <returns>
		/// true if any overwatch attack is processed. 
		/// </returns>
		public bool CheckOverwatchAttacksOnMe()
		{
			if (Combat.TurnController.GetCurrentPlayer().Faction == UnitFaction.Faction1) return false; //overwatch only in genestealer turn
			
			bool processed = false;
			// Each unit that passes all filters fires, so several attacks can be processed and the
			// result is true if at least one was.
			foreach(SHUnit u in SHModel.Instance.Units)
			{
				if (u.ObjectUnit) continue;
				if (u.Faction == UnitFaction.Faction2) continue;
				if (u.IsDead()) continue;				
				if (u.IsFree()) continue;
				if (!u.OverwatchMode) continue;
				if (u.GuardMode) continue;				
				SHWeapon w = u.GetOverwatchWeapon();				
				// The overwatch weapon must support an overwatch attack on this door, and the door
				// must accept that unit and weapon.
				if (!w.CanDoOverwatchAttack(this)) continue;
				if (!CanBeAttacked(u, w)) continue; // attack on this door is possible
				
				// ok, process this door as an attack target

				ActivateItemAction.ProcessOverwatchAttack(u, this, true);			
				processed = true;
			}
			return processed;
		}

		#region ILevelObject Members
		public override bool IsDoor {
			get {
				return true;
			}			
		}
		#endregion

	}
}
