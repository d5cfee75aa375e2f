/*
 * Meta attribute named Adamancy; the parameterless constructor starts it at 0, while MetaAttribute
 * sets its minimum to 1.
 */
namespace MidBoss.Entities.Attributes
{
    public class Adamancy : MetaAttribute
    {
        private const string name = "Adamancy";
        private const string desc = "Linked to defense against physical and magical attacks.";

        public Adamancy()
            : this(0)
        {

        }

        public Adamancy(int value)
            : base(name, desc, value)
        {

        }
    }
}
