using System.Collections.Generic;
using Galsavel.Framework.AI;

namespace MidBoss.Entities.AI
{
    /// <summary>
    /// A leaf of the behaviour tree that picks one element of a list at random with its owner's random source.
    /// </summary>
    public class ActionRandomFromList<T> : BaseNode
    {
        private readonly List<T> list;

        public ActionRandomFromList(List<T> list)
        {
            this.list = list;
        }

        public T Selected { get; private set; }

        public override NodeState Run()
        {
            if (list == null || list.Count == 0)
                return NodeState.Failed;

            Selected = list[Random.Next(list.Count)];
            return NodeState.Success;
        }
    }
}
