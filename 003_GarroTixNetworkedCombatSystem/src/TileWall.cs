/*
 * One wall on a tile side, with a wall type and the side it faces; only TileWallType.None is
 * passable, and every other type blocks shots. A wall can be copied, written as a "Type_Direction"
 * string and read back, and cycled through its types.
 */
using System;
using UnityEngine;

namespace GarroTix.NetworkedCombatSystem {
    public class TileWall {
        private TileWallType wallType = TileWallType.None;
        private UnitDirections wallDirection = UnitDirections.North;
        public TileWall()
        {
        }

        public TileWall(UnitDirections wallDirection)
        {
            this.wallDirection = wallDirection;
        }

	    public TileWallType WallType {
		    get {
			    return wallType;
		    }
		    set {
			    wallType = value;
		    }
	    }

	    public UnitDirections WallDirection {
		    get {
			    return wallDirection;
		    }
	    }

        public virtual bool IsPassable()
        {
            return wallType == TileWallType.None;
	    }
	
	    public virtual bool IsShotBlocker()
        {
		    return !(wallType == TileWallType.None);
	    }

        public virtual TileWall CreateCopy()
        {
            TileWall res = new TileWall(wallDirection);
            res.wallType = wallType;
            return res;
        }

	    public virtual string ToSerializedString()
        {
		    // Example: type None facing North is written as "None_North"; FromSerializedString
		    // splits on '_' and parses both names.
		    return WallType.ToString() + "_" + WallDirection;
	    }
	
	    public virtual void FromSerializedString(string str)
        {
            string[] parts = str.Split(new char[] { '_' });
            wallType = (TileWallType)Enum.Parse(typeof(TileWallType), parts[0]);
            wallDirection = (UnitDirections)Enum.Parse(typeof(UnitDirections), parts[1]);
	    }
	
	
	
	    public virtual void SwitchWallType()
        {
            int val = (int)wallType;
            val++;
            // The value wraps to 0 once it equals the number of declared types, so the method
            // walks every type when they are numbered from 0 upward without gaps.
            if (val == Enum.GetValues(typeof(TileWallType)).Length)
            {
                val = 0;
            }
            wallType = (TileWallType)val;
	    }
    }

}
