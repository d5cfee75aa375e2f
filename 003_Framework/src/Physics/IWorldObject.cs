using Microsoft.Xna.Framework;
using Galsavel.Framework.Physics;

namespace Galsavel.Framework.Physics
{
    /// <summary>
    /// Interface for an object that can exist in the physics world.  Assists the physics world in handling when
    /// objects are active.
    /// </summary>
    public interface IWorldObject
    {
        /// <summary>
        /// Gets or sets the active state of this object.
        /// </summary>
        bool Active { get; set; }

        /// <summary>
        /// Gets or sets the physics world this object belongs to.
        /// </summary>
        CollisionSystem World { get; set; }
    }
}
