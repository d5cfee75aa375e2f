using System.Linq;
using Microsoft.Xna.Framework;

namespace Galsavel.Framework.Physics
{
    /// <summary>
    /// Specifies a shape for collision purposes.    
    /// </summary>    
    public interface IShape
    {
        /// <summary>
        /// Gets last position.
        /// </summary>
        Vector3 LastPosition { get; }
        /// <summary>
        /// Gets or sets the current position.
        /// </summary>
        Vector3 Position { get; set; }
        /// <summary>
        /// Gets the currently active state of the shape.
        /// </summary>
        bool Active { get; }
        /// <summary>
        /// Gets the dynamic/static state of the shape.
        /// </summary>
        bool Dynamic { get; }
        /// <summary>
        /// Gets the internal <see cref="Box" /> implementation.
        /// </summary>
        Box Volume { get; }
        /// <summary>
        /// Gets the assigned collision system.
        /// </summary>
        CollisionSystem World { get; }
        /// <summary>
        /// Activates the shape.
        /// </summary>
        void Activate();
        /// <summary>
        /// Deactivates the shape.
        /// </summary>        
        void Deactivate();
        /// <summary>
        /// Updates the position of this shape from an external source.
        /// </summary>
        void UpdatePosition();
        /// <summary>
        /// Called when processing the broadphase
        /// </summary>      
        void BroadPhase();
        /// <summary>
        /// Called when finished collision check
        /// </summary>
        void FinishedCollision();
    }
}
