/*
 * Default layout that puts every tile at the origin with no rotation; the hex and square layouts
 * override GetOffset.
 */
using UnityEngine;
namespace GarroTix.NetworkedCombatSystem {
	public class GridLayout {
	    public GridLayout() {
	    }

        public virtual Vector3 GetOffset(int i, int j, float angle, float scale)
        {
            return Vector3.zero;
	    }
	
	    public virtual float GetAngleOffset(int i, int j)
        {
            return 0;
        }
	}
}
