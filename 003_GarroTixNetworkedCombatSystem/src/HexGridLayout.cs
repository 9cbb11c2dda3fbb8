/*
 * Places hex tiles with rows 1.5*scale apart along x and columns 1.732*scale apart along z, shifts
 * odd rows by 0.866*scale, then rotates the result by angle degrees.
 */
using UnityEngine;

namespace GarroTix.NetworkedCombatSystem {
	public class HexGridLayout : GridLayout {
		public HexGridLayout() {
		}

        public override Vector3 GetOffset(int i, int j, float angle, float scale)
        {
			float offs = i % 2 != 0 ? 0.866f * scale : 0f;
            Vector3 v0 = new Vector3(i * 1.5f * scale, 0, j * 1.732f * scale + offs);
		    return GridHelper.rotatePoint(v0, angle);
	    }
	}

}
