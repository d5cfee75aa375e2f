/*
 * Declares the node callback types and state enums: an action that returns a NodeState, a bool
 * condition, and one handler per state that receives the BaseNode.
 */
using System;

namespace Galsavel.Framework.AI
{
    public delegate NodeState ActionSimpleDelegate();
    public delegate void VisitingEventHandler(BaseNode node);
    public delegate void RunningEventHandler(BaseNode node);
    public delegate void SuccessEventHandler(BaseNode node);
    public delegate void FailEventHandler(BaseNode node);
    public delegate void ReadyEventHandler(BaseNode node);
    public delegate bool NodeConditionDelegate();
    /// <summary>
    /// Failure, Succeeded and Pending are aliases for Failed, Success and Running, so each pair
    /// compares equal.
    /// </summary>
    public enum NodeState
    {
        Ready,
        Visiting,
        Running,
        Failed,
        Success,
        Failure = Failed,
        Succeeded = Success,
        Pending = Running
    }

    public enum PrioritySelectorMode
    {
        AlwaysReset,
        ContinuePrevious,
        // every run starts again from the first child
        First = AlwaysReset
    }

    public interface IAIOwner
    {
        string ToString();
        string Name { get; }
        /// <summary>
        /// Written as System.Random because a plain Random here would resolve to the
        /// Galsavel.Framework.Random namespace.
        /// </summary>
        System.Random Random { get; }
    }
}
