/*
 * Meta attribute named Cruelty; the parameterless constructor starts it at 0, while MetaAttribute
 * sets its minimum to 1.
 */
namespace MidBoss.Entities.Attributes
{
    public class Cruelty : MetaAttribute
    {
        private const string name = "Cruelty";
        private const string desc = "Linked to criticals, minimum damage, condition strength.";

        public Cruelty()
            : this(0)
        {

        }

        public Cruelty(int value)
            : base(name, desc, value)
        {

        }
    }
}
