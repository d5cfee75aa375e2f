/*
 * Runs its children in order, one per traversal, and stays Running while it moves through them. A
 * Failed or Running child result is returned as is. When looping is off it finishes with the last
 * child's state. With looping set, reaching the end resets the index and returns Running.
 */
using System;
using System.Linq;

namespace Galsavel.Framework.AI
{
    public class SelectorSequence : BaseNode
    {
        int current;
        protected bool looping;

        public override NodeState Run()
        {
            if (Children.Count == 0)
                return NodeState.Success;
            // Only a fresh visit restarts at child 0; a resumed Running sequence keeps current.
            if (State == NodeState.Visiting)
            {
                State = NodeState.Running;

                current = 0;
            }

            NodeState ret = Children[current].Traverse(CurrentTime);
            if (ret == NodeState.Success)
                current++;
            else if (ret == NodeState.Failed)
                return ret;
            else if (ret == NodeState.Running)
                return ret;

            if (current >= Children.Count)
                if (looping)
                {
                    current = 0;
                    return NodeState.Running;
                }
                else
                    return Children[Children.Count - 1].State;
            else
                return NodeState.Running;
        }
    }
}
