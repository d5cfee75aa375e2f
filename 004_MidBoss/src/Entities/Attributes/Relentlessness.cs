/*
 * Meta attribute named Relentlessness; the parameterless constructor starts it at 0, while
 * MetaAttribute sets its minimum to 1.
 */
namespace MidBoss.Entities.Attributes
{
    public class Relentlessness : MetaAttribute
    {
        private const string name = "Relentlessness";
        private const string desc = "Linked to HP, mana and stamina.";

        public Relentlessness()
            : this(0)
        {

        }

        public Relentlessness(int value)
            : base(name, desc, value)
        {

        }
    }
}
