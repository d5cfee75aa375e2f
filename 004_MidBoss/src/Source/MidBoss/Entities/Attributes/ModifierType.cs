using Galsavel.Framework.Utility;

namespace MidBoss.Entities.Attributes
{
    public enum ModifierType
    {
        Base,
        Final,
    }
}
