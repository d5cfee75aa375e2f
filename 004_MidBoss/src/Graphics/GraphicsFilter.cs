/*
 * Rendering filters: none, retro or sketch.
 */
namespace MidBoss.Graphics
{
    public enum GraphicsFilter
    {
        None,
        Retro,
        Sketch,
    }
}
