/*
 * Extends tile data with flame state, an object unit, a unit to deploy and an obstruction flag,
 * all held in plain fields exposed as properties. IsDefault counts the tile as default only when
 * the base check passes and none of these extras is set; the flame type and the flaming id are not
 * checked.
 */
using System;
using System.Runtime.Serialization;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem
{
    /// <summary>
    /// SHRTS versions of platform specific tile data.
    /// See TileModel.
    /// </summary>
	[Serializable]
    public class SHTileData : TileData
    {
        protected int flamedBy;
        protected bool flamed;
        protected FlameType flameType;
        protected SHUnit objectUnit;
        protected SHUnit unitToDeploy;
        protected bool obstructed;

        protected SHTileData(SerializationInfo info, StreamingContext context) : base(info, context)
        {

        }

        public SHTileData(int tileId) : base(tileId) { }

        public override bool IsDefault()
        {
            return base.IsDefault() &&
                !flamed &&
                !obstructed &&
                objectUnit == null &&
                unitToDeploy == null;
        }

		public bool Flamed
		{
			get { return flamed; }
			// Setting Flamed to either value resets the flame type to Normal, so a specific
			// FlameType must be assigned after Flamed.
			set { flamed = value; flameType = FlameType.Normal; }
		}
		
		public int FlamedById
		{
			get { return flamedBy; }
			set { flamedBy = value; }
		}
		
		public SHUnit ObjectUnit
		{
			get { return objectUnit; }
			set { objectUnit = value; }
		}
		
		public SHUnit UnitToDeploy
		{
			get { return unitToDeploy; }
			set { unitToDeploy = value; }
		}

		public FlameType FlameType
		{
			get { return flameType; }
			set { flameType = value; }
		}
		
		public bool Obstructed
		{
			get { return obstructed; }
			set { obstructed = value; }
		}
	}
}
