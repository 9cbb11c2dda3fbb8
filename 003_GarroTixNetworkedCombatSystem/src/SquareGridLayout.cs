/*
 * Places square tiles scale apart, with rows along x and columns along z, then rotates the offset
 * by angle degrees.
 */
using UnityEngine;

namespace GarroTix.NetworkedCombatSystem {
	public class SquareGridLayout : GridLayout {
		public SquareGridLayout() {
		}

        public override Vector3 GetOffset(int i, int j, float angle, float scale)
        {
			
            Vector3 v0 = new Vector3(i * scale, 0, j * scale);
            return GridHelper.rotatePoint(v0, angle);
        }
	}
}
