/*
 * Physical damage stat that copies a linked meta attribute's value as its base, with the given
 * multiplier; MaxMeleeDamage derives from it.
 */
namespace MidBoss.Entities.Attributes
{
    public class Strength : CoreAttribute
    {
        private const string name = "Strength";
        private const string desc = "Increases physical damage.";
        public const string DisplayName = "Strength";

        public Strength(MetaAttribute linkedAttribute, double multiplier)
            : base(name, desc, linkedAttribute, multiplier)
        {

        }
    }
}
