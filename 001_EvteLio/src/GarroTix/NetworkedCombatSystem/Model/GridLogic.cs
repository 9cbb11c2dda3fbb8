/*
 * Moves a grid point a set number of steps in a compass direction: North lowers i, South raises i,
 * East raises j and West lowers j.
 */
namespace GarroTix.NetworkedCombatSystem.Model
{
	public static class GridLogic
	{
        public static void GetStepInDirection(UnitDirections dir, out int di, out int dj)
        {
            // A single step from the origin, so East gives (0, 1) and North gives (-1, 0).
            GetStepInDirection(dir, 0, 0, 1, out di, out dj);
        }

        public static void GetStepInDirection(UnitDirections dir, int starti, int startj, int d, out int di, out int dj)
        {
			// With None, the start point comes back unchanged.
			di = starti;
			dj = startj;
        	if (dir == UnitDirections.North)
        	{
				di = di - d ;
        	}
        	else if (dir == UnitDirections.South)
        	{
				di = di + d;
			}
			else if (dir == UnitDirections.East)
			{
				dj = dj + d;
			}
			else if (dir == UnitDirections.West)
			{
				dj = dj - d;
			}
        }
        
	}
}
