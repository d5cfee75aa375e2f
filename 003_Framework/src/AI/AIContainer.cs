/*
 * Holds one behaviour tree root for an owner and ticks it. Tick traverses the root with the given
 * time and then resets it, so nodes still Running keep their state for the next tick while
 * finished ones go back to Ready. Assigning BaseNode clears the owner on the old tree and pushes
 * this owner down the new one.
 */
using System;

namespace Galsavel.Framework.AI
{
    public class AIContainer
    {
        private BaseNode baseNode;
        IAIOwner owner;

        public AIContainer(IAIOwner owner, BaseNode baseNode = null)
        {
            this.owner = owner;
            BaseNode = baseNode;
        }

        public NodeState Tick(TimeSpan time)
        {
            // With no root, a tick counts as Success.
            NodeState ret = NodeState.Success;

            if (baseNode != null)
            {
                ret = baseNode.Traverse(time);
                baseNode.Reset();
            }

            return ret;
        }
        public void Reset(bool forced = false)
        {
            if (baseNode != null)
                baseNode.Reset(forced);
        }

        private void SetBaseNode(BaseNode node)
        {
            if (baseNode != null)
                baseNode.SetOwner(null);

            baseNode = node;

            if (baseNode != null)
                baseNode.SetOwner(owner);
        }
        public BaseNode BaseNode
        {
            get { return baseNode; }
            set { SetBaseNode(value); }
        }
        /// <summary>
        /// True with no root, or when the root is in any state other than Running.
        /// </summary>
        public bool Done { get { return baseNode == null || baseNode.State != NodeState.Running; } }
        public NodeState State { get { if (baseNode == null) return NodeState.Success; else return baseNode.State; } }
        public IAIOwner Owner { get { return owner; } }

    }
}
