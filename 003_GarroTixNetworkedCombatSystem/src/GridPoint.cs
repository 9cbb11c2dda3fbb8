/*
 * Mutable grid coordinate with arithmetic. Points add and subtract component-wise, and adding or
 * subtracting a UnitDirections moves one step, where North and South change i and East and West
 * change j. Each operator returns a new point and leaves its operands unchanged.
 */
using System;
using UnityEngine;

namespace GarroTix.NetworkedCombatSystem {
    public class GridPoint
    {
        
        public int i = 0;
        public int j = 0;
        public GridPoint(int i, int j) {
            this.i = i;
            this.j = j;
        }

        public override string ToString()
        {
            return String.Format("[i:{0}; j:{1}]", i, j);
        }

        private static void StepInDirection(UnitDirections dir, out int i, out int j)
        {
            // Any other direction, such as None, gives a zero step.
            i = 0;
            j = 0;
            if (dir == UnitDirections.North)
            {
                i = -1;
            }
            else if (dir == UnitDirections.South)
            {
                i = 1;
            }
            else if (dir == UnitDirections.East)
            {
                j = 1;
            }
            else if (dir == UnitDirections.West)
            {
                j = -1;
            }
        }


        public static GridPoint operator -(GridPoint tile1, GridPoint tile2)
        {
            return new GridPoint(tile1.i - tile2.i, tile1.j - tile2.j);
        }

        public static GridPoint operator +(GridPoint tile1, GridPoint tile2)
        {
            return new GridPoint(tile1.i + tile2.i, tile1.j + tile2.j);
        }

        public static GridPoint operator +(GridPoint tile1, UnitDirections dir)
        {
            int i0, j0;
            StepInDirection(dir, out i0, out j0);
            // Example: [i:2; j:3] + North is [i:1; j:3], while subtracting North gives [i:3; j:3].
            return new GridPoint(tile1.i + i0, tile1.j + j0);
        }

        public static GridPoint operator -(GridPoint tile1, UnitDirections dir)
        {
            int i0, j0;
            StepInDirection(dir, out i0, out j0);
            return new GridPoint(tile1.i - i0, tile1.j - j0);
        }
    }

}
