/*
 * Base class for the named meta attributes; it sets the minimum value to 1.
 */
namespace MidBoss.Entities.Attributes
{
    public class MetaAttribute : ModifiableAttribute
    {
        public MetaAttribute(string name, string desc, int value)
            : base(name, value, 1, desc)
        {
            MinimumValue = 1;
        }
    }
}
