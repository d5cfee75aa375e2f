using Microsoft.Xna.Framework;

namespace Galsavel.Framework.Physics
{
    /// <summary>
    /// Interface to be implemented on <see cref="IShape" /> objects that specify a provider for the position of them.
    /// </summary>
    public interface IPositionProvider
    {        
        /// <summary>
        /// Gets the entities current position.
        /// </summary>
        /// <returns>The entities <see cref="Vector3" /> position.</returns> 
        Vector3 GetShapePosition();

        /// <summary>
        /// Sets the entities position.
        /// </summary>
        /// <param name="vector">The new <see cref="Vector3"/> position.</param>        
        void SetPosition(Vector3 vector);
    }
}
