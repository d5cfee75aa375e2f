using Galsavel.Framework.Utility;

namespace MidBoss.Entities
{
    public enum EntitySize
    {
        Medium,
        Small,
        Tiny,
        Large,
        Huge,
    }
    
}
