/*
 * Tries children in order on each call: success ends the run, any other non-running result moves
 * to the next child, and a running child's state is returned as is. The current index persists
 * across calls and resets on a fresh visit.
 */
using System;
using System.Linq;

namespace Galsavel.Framework.AI
{
    public class SelectorPriority : BaseNode
    {
        int current;
        PrioritySelectorMode mode;

        public override NodeState Run()
        {
            if (Children.Count == 0)
                return NodeState.Success;
            if (State == NodeState.Visiting)
            {
                State = NodeState.Running;

                current = 0;
            }

            NodeState ret = Children[current].Traverse(CurrentTime);
            if (ret == NodeState.Success)
                current = 0;
            else if (ret == NodeState.Running)
            {
                // AlwaysReset makes the next call restart from the highest-priority child.
                if (mode == PrioritySelectorMode.AlwaysReset)
                    current = 0;

                return ret;
            }
            else
                current++;

            if (ret == NodeState.Success)
                return ret;
            else if (current >= Children.Count)
                return Children[Children.Count - 1].State;
            else
                return NodeState.Running;
        }

        public PrioritySelectorMode Mode
        {
            get { return mode; }
            set { mode = value; }
        }
    }
}
