/*
 * Magic-points stat that copies a linked meta attribute's value as its base, with the given
 * multiplier as its BaseMultiplier.
 */
namespace MidBoss.Entities.Attributes
{
    public class Spirit : CoreAttribute
    {
        private const string name = "Spirit";
        private const string desc = "Increases magic points.";
        public const string DisplayName = "Spirit";

        public Spirit(MetaAttribute linkedAttribute, double multiplier)
            : base(name, desc, linkedAttribute, multiplier)
        {

        }
    }
}
