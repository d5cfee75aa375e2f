/*
 * Magical damage stat mirroring a meta attribute, registered under the Name "Sorcery", which is
 * its key in MaxMagicDamage's sources.
 */
namespace MidBoss.Entities.Attributes
{
    public class Power : CoreAttribute
    {
        private const string name = "Sorcery";
        private const string desc = "Increases magical damage.";
        public const string DisplayName = "Sorcery";

        public Power(MetaAttribute linkedAttribute, double multiplier)
            : base(name, desc, linkedAttribute, multiplier)
        {

        }
    }
}
