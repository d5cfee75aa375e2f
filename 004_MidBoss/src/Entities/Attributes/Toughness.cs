/*
 * Physical defense stat that copies a linked meta attribute's value as its base, with the given
 * multiplier as its BaseMultiplier.
 */
namespace MidBoss.Entities.Attributes
{
    public class Toughness : CoreAttribute
    {
        private const string name = "Toughness";
        private const string desc = "Increases physical defense.";
        public const string DisplayName = "Toughness";

        public Toughness(MetaAttribute linkedAttribute, double multiplier)
            : base(name, desc, linkedAttribute, multiplier)
        {

        }
    }
}
