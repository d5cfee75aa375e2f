using Galsavel.Framework.AI;

namespace MidBoss.Entities.AI
{
    /// <summary>
    /// A leaf of the behaviour tree that runs a method and reports its state.
    /// </summary>
    public class ActionSimple : BaseNode
    {
        private readonly ActionSimpleDelegate action;

        public ActionSimple(ActionSimpleDelegate action)
        {
            this.action = action;
        }

        public override NodeState Run()
        {
            return action();
        }
    }
}
