/*
 * Base descriptor contract: a graphics resource name plus palettized and fog-of-war flags.
 */
namespace MidBoss.Entities
{
    public interface IDescriptor
    {
        string GraphicsResource { get; }
        bool Palettized { get; }
        bool FogOfWar { get; }
    }
}
