using System;
using System.Collections;
using System.Runtime.Serialization;

namespace GarroTix.NetworkedCombatSystem
{
    /// <summary>
    /// A search state for AStar. Cost is the cost of the whole path up to this node, GoalEstimate
    /// the heuristic cost from here to the goal, and preference a small extra weight of this step
    /// that only breaks ties between paths of equal cost.
    /// </summary>
    [Serializable]
    public abstract class AStarNode : ISerializable
    {
        [NonSerialized]
        protected AStarNode parent;
        [NonSerialized]
        protected AStarNode goalNode;
        protected double cost;
        protected double goalEstimate;
        protected double preference;

        protected AStarNode(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Deserialize(this, info, context);
        }

        public AStarNode(AStarNode parent, double cost)
        {
            this.parent = parent;
            this.cost = cost;
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Serialize(this, info, context);
        }

        public AStarNode Parent
        {
            get { return parent; }
        }

        public AStarNode GoalNode
        {
            get { return goalNode; }
            set { goalNode = value; }
        }

        public double Cost
        {
            get { return cost; }
        }

        public double GoalEstimate
        {
            get { return goalEstimate; }
            set { goalEstimate = value; }
        }

        /// <summary>
        /// The preferences of all steps of the path up to this node.
        /// </summary>
        public double PathPreference
        {
            get { return preference + (parent != null ? parent.PathPreference : 0d); }
        }

        /// <summary>
        /// The key the open list is ordered by.
        /// </summary>
        public double TotalCost
        {
            get { return cost + goalEstimate + PathPreference; }
        }

        public abstract bool IsSameState(AStarNode node);

        /// <summary>
        /// Sets GoalEstimate towards GoalNode.
        /// </summary>
        public abstract void Calculate();

        /// <summary>
        /// Fills the list with the nodes one step from this one, each with this as its parent.
        /// </summary>
        public abstract void GetSuccessors(ArrayList successors);
    }
}
