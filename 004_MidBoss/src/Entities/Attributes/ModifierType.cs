
/*
 * Two-value enum saying whether a modifier is Base or Final.
 */
namespace MidBoss.Entities.Attributes
{
    public enum ModifierType
    {
        Base,
        Final,
    }
}
