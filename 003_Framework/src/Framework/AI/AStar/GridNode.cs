using System.Linq;
using Galsavel.Framework.Integration;
namespace Galsavel.Framework.AI.AStar
{
    public interface IGridProvider
    {
        bool OutOfBounds(GridNode node);
        bool Traversable(GridNode node);
        bool Reachable(GridNode node, Pnt from);
    }
}
