/*
 * Traverses one child per call, moving on after a Success. A Running child sends it back to the
 * first child for the next call, so earlier children are checked again. A Failed child fails the
 * whole node, and once every child has succeeded it returns the last child's state.
 */
using System;
using System.Linq;

namespace Galsavel.Framework.AI
{
    public class SelectorConcurrent : BaseNode
    {
        int current;

        public override NodeState Run()
        {
            if (Children.Count == 0)
                return NodeState.Success;
            // Visiting means a fresh start rather than a resumed run.
            if (State == NodeState.Visiting)
            {
                State = NodeState.Running;

                current = 0;
            }
            NodeState ret = Children[current].Traverse(CurrentTime);
            if (ret == NodeState.Running)
            {
                current = 0;
                return ret;
            }
            else if (ret == NodeState.Success)
                current++;
            else
                return ret;

            if (current >= Children.Count)
                return Children[Children.Count - 1].State;
            else
                return NodeState.Running;
        }
    }
}
