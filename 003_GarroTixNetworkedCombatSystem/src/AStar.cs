/*
 * Finds a lowest-cost path by A* search. The open list holds reached states waiting to be
 * expanded, the closed list the expanded ones, and each node keeps its Parent so the path can be
 * rebuilt backwards from the goal. Each round takes the open node with the smallest TotalCost and
 * stops if it matches the goal. Otherwise it adds the node's successors, unless the same state is
 * already held at no higher cost plus preference. The lists and Solution are reused fields, so
 * each FindPath clears the previous result.
 */
using System.Collections;
using System.Collections.Generic;

namespace GarroTix.NetworkedCombatSystem
{
    /// <summary>
    /// A* search over AStarNode states. After FindPath, Solution holds the path from the start
    /// node to the goal, both included, or is empty when the goal cannot be reached.
    /// </summary>
    public class AStar
    {
        private readonly List<AStarNode> openList = new List<AStarNode>();
        private readonly List<AStarNode> closedList = new List<AStarNode>();
        private readonly ArrayList successors = new ArrayList();
        private readonly ArrayList solution = new ArrayList();

        public ArrayList Solution
        {
            get { return solution; }
        }

        public void FindPath(AStarNode startNode, AStarNode goalNode)
        {
            openList.Clear();
            closedList.Clear();
            solution.Clear();

            startNode.Calculate();
            openList.Add(startNode);
            while (openList.Count > 0)
            {
                // The scan is linear. With equal TotalCost the earliest added node wins, since
                // only a strictly smaller cost replaces it.
                AStarNode node = openList[0];
                foreach (AStarNode candidate in openList)
                {
                    if (candidate.TotalCost < node.TotalCost)
                    {
                        node = candidate;
                    }
                }
                openList.Remove(node);

                if (node.IsSameState(goalNode))
                {
                    // Walking the Parent links from the goal and inserting each node at the front
                    // puts the start first and the goal last.
                    for (AStarNode step = node; step != null; step = step.Parent)
                    {
                        solution.Insert(0, step);
                    }
                    return;
                }

                successors.Clear();
                node.GetSuccessors(successors);
                foreach (AStarNode successor in successors)
                {
                    // Preference counts in this comparison: an open entry at 4 + 0.1 blocks a
                    // successor at 4 + 0.2.
                    double pathCost = successor.Cost + successor.PathPreference;
                    AStarNode open = FindState(openList, successor);
                    if (open != null && open.Cost + open.PathPreference <= pathCost)
                    {
                        continue;
                    }
                    AStarNode closed = FindState(closedList, successor);
                    if (closed != null && closed.Cost + closed.PathPreference <= pathCost)
                    {
                        continue;
                    }
                    // A cheaper route replaces the old entry for that state in either list, so the
                    // state can be expanded again.
                    openList.Remove(open);
                    closedList.Remove(closed);
                    successor.Calculate();
                    openList.Add(successor);
                }
                closedList.Add(node);
            }
        }

        private static AStarNode FindState(List<AStarNode> list, AStarNode node)
        {
            foreach (AStarNode n in list)
            {
                if (n.IsSameState(node))
                {
                    return n;
                }
            }
            return null;
        }
    }
}
