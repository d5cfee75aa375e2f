/*
 * Character level as a modifiable attribute, defaulting to 1 and with a minimum value of 1.
 */
namespace MidBoss.Entities.Attributes
{
    public class CharacterLevel : ModifiableAttribute
    {
        private const string name = "Level";
        private const string desc = "Current character level.";

        public CharacterLevel(int level = 1)
            : base(name, level, 1, desc)
        {
            MinimumValue = 1;
        }
    }
}
