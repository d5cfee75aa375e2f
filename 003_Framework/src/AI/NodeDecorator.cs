/*
 * Wraps a single child. Decoration is checked only when the node is not already Running, and only
 * a Running result lets the child be traversed. A subclass can thus block the child by returning
 * Success or Failed, while the default always passes through.
 */
using Galsavel.Framework.IO;

namespace Galsavel.Framework.AI
{
    public class NodeDecorator : BaseNode
    {
        public override NodeState Run()
        {
            if (Children.Count > 1)
            {
                string msg = string.Format("NodeDecorator '{0}' with multiple Children detected.", ToString());

                if (Owner != null)
                    msg += string.Format(" Owner was '{0}'.", Owner.ToString());

                Dev.WriteLine(LogType.Warning, msg);
            }

            if (State != NodeState.Running)
                State = Decoration();
            if (State == NodeState.Running)
                State = Children[0].Traverse(CurrentTime);

            return State;
        }

        public virtual NodeState Decoration() { return NodeState.Running; }
    }
}
