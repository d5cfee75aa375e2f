using System.Collections.Generic;
using System.Linq;

namespace Galsavel.Framework.AI.AStar
{
    /// <summary>
    /// Node contract for the A* search. In A* terms PathLength is the cost so far from the start,
    /// and EstimatedLength is that cost plus Heuristic.
    /// </summary>
    public interface IPathNode
    {
        
        /// <summary>
        /// Get all empty neighbor nodes
        /// </summary>
        /// <returns>Node list</returns>
        HashSet<IPathNode> GetNeighbors(HashSet<IPathNode> closed, IPathNode dest);

        IPathNode Parent { get; set; }

        /// <summary>
        /// Cost accumulated from the start node, built up by adding CostToMoveTo for each step.
        /// </summary>
        int PathLength { get; set; }

        /// <summary>
        /// Gets the heuristic parameter
        /// </summary>
        int Heuristic { get; }

        /// <summary>
        /// Gets or sets the estimated length
        /// </summary>
        int EstimatedLength { get; set; }

        /// <summary>
        /// Gets cost of moving from this node to <paramref name="node"/>
        /// </summary>
        /// <param name="node">Node</param>
        /// <returns>Cost of moving from this node to <paramref name="node"/></returns>
        int CostToMoveTo(IPathNode node);

        /// <summary>
        /// This method is called for calculating the heuristic. This heuristic should
        /// be set in the Heuristic property.
        /// </summary>
        /// <param name="goal">Goal node</param>
        void CalculateHeuristic(IPathNode goal);
    }
}
