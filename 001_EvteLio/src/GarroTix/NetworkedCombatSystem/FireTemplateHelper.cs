using System.Collections;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem
{
    /// <summary>
    /// The area templates of area weapons and powers, and how flame spreads over an area.
    /// A template is a list of (forward, right) steps from the target tile, turned to the
    /// attacker's facing; (0, 0) is the target tile itself.
    /// </summary>
    public static class FireTemplateHelper
    {
        private static readonly int[,] Single = { { 0, 0 } };
        private static readonly int[,] Line2 = { { 0, 0 }, { 1, 0 } };
        private static readonly int[,] Line3 = { { 0, 0 }, { 1, 0 }, { 2, 0 } };
        private static readonly int[,] Line4 = { { 0, 0 }, { 1, 0 }, { 2, 0 }, { 3, 0 } };
        private static readonly int[,] Line5 = { { 0, 0 }, { 1, 0 }, { 2, 0 }, { 3, 0 }, { 4, 0 } };
        private static readonly int[,] Row3 = { { 0, -1 }, { 0, 0 }, { 0, 1 } };
        private static readonly int[,] Block2x3 = { { 0, -1 }, { 0, 0 }, { 0, 1 }, { 1, -1 }, { 1, 0 }, { 1, 1 } };
        private static readonly int[,] Round3 = Square(1);
        private static readonly int[,] Round5 = Square(2);

        private static int[,] Square(int radius)
        {
            int size = radius * 2 + 1;
            int[,] steps = new int[size * size, 2];
            int n = 0;
            for (int f = -radius; f <= radius; f++)
            {
                for (int r = -radius; r <= radius; r++)
                {
                    steps[n, 0] = f;
                    steps[n, 1] = r;
                    n++;
                }
            }
            return steps;
        }

        private static int[,] GetSteps(FireTemplateId template)
        {
            switch (template)
            {
                case FireTemplateId.Flamer1:
                case FireTemplateId.Melta:
                    return Line2;
                case FireTemplateId.Flamer2:
                    return Line3;
                case FireTemplateId.Flamer3:
                    return Line4;
                case FireTemplateId.LivingLightning:
                    return Line5;
                case FireTemplateId.SBSup:
                case FireTemplateId.ACBurst:
                case FireTemplateId.ForceBarrier:
                    return Row3;
                case FireTemplateId.ACFull:
                    return Block2x3;
                case FireTemplateId.ACNormal:
                case FireTemplateId.PCNormal:
                case FireTemplateId.PsychichStormTarget:
                    return Single;
                case FireTemplateId.PsychichStormArea:
                    return Round5;
                case FireTemplateId.None:
                    return new int[0, 2];
                default:
                    // FlamerRound, PCFull, CMLFrag, MurderousHurricane, Prayer, Prescience,
                    // BloodBoil, HellFire, MindWorm
                    return Round3;
            }
        }

        /// <summary>
        /// The tiles of the template around the target tile, for an attacker facing dir (None
        /// counts as North). Steps off the grid are left out.
        /// </summary>
        public static ArrayList GetTemplate(FireTemplateId template, SHTileModel targetTile, UnitDirections dir)
        {
            if (dir == UnitDirections.None)
            {
                dir = UnitDirections.North;
            }
            int forwardI, forwardJ, rightI, rightJ;
            GridLogic.GetStepInDirection(dir, out forwardI, out forwardJ);
            GridLogic.GetStepInDirection(TileModel.TurnRight(dir), out rightI, out rightJ);

            ArrayList tiles = new ArrayList();
            int[,] steps = GetSteps(template);
            for (int n = 0; n < steps.GetLength(0); n++)
            {
                int f = steps[n, 0];
                int r = steps[n, 1];
                SHTileModel tile = SHModel.Instance.GetTile(targetTile.IPos + f * forwardI + r * rightI,
                                                            targetTile.JPos + f * forwardJ + r * rightJ);
                if (tile != null && !tiles.Contains(tile))
                {
                    tiles.Add(tile);
                }
            }
            return tiles;
        }

        /// <summary>
        /// Spreads flame from the source tile to the given tiles it can reach step by step through
        /// open sides (walls and closed doors stop it). Returns the reached tile ids, the source
        /// included, with the number of steps to each.
        /// </summary>
        public static Dictionary<int, int> GetFlamedTiles(SHTileModel srcTile, ArrayList tiles)
        {
            HashSet<int> allowed = new HashSet<int>();
            foreach (SHTileModel tile in tiles)
            {
                allowed.Add(tile.Id);
            }

            Dictionary<int, int> flamed = new Dictionary<int, int>();
            flamed[srcTile.Id] = 0;
            Queue<SHTileModel> queue = new Queue<SHTileModel>();
            queue.Enqueue(srcTile);
            while (queue.Count > 0)
            {
                SHTileModel tile = queue.Dequeue();
                foreach (SHTileModel next in tile.GetSquareNeighbours())
                {
                    if (flamed.ContainsKey(next.Id) || !allowed.Contains(next.Id))
                    {
                        continue;
                    }
                    if (!tile.IsAccessible(next, TileAccessFlags.TestDoors))
                    {
                        continue;
                    }
                    flamed[next.Id] = flamed[tile.Id] + 1;
                    queue.Enqueue(next);
                }
            }
            return flamed;
        }
    }
}
