/*
 * A cube shape with its three dimensions, a settable Size and a read-only HalfSize.
 */
using Microsoft.Xna.Framework;
namespace Galsavel.Framework.Physics
{
    public interface ICube : IShape
    {
        float Width { get; }

        float Height { get; }

        float Depth { get; }

        float Size { get; set; }

        float HalfSize { get; }
    }
}
