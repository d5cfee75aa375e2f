/*
 * Magical defense stat that copies a linked meta attribute's value as its base, with the given
 * multiplier as its BaseMultiplier.
 */
namespace MidBoss.Entities.Attributes
{
    public class Resistance : CoreAttribute
    {
        private const string name = "Resistance";
        private const string desc = "Increases magical defense.";
        public const string DisplayName = "Resistance";

        public Resistance(MetaAttribute linkedAttribute, double multiplier)
            : base(name, desc, linkedAttribute, multiplier)
        {

        }
    }
}
