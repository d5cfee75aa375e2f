/*
 * Meta attribute named Violence; the parameterless constructor starts it at 0, while MetaAttribute
 * sets its minimum to 1.
 */
namespace MidBoss.Entities.Attributes
{
    public class Violence : MetaAttribute
    {
        private const string name = "Violence";
        private const string desc = "Linked to magical and physical maximum damage.";

        public Violence()
            : this(0)
        {

        }

        public Violence(int value)
            : base(name, desc, value)
        {

        }
    }
}
