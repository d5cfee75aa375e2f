/*
 * Base of every behaviour tree node. Traverse records the time, marks the node Visiting unless it
 * is already Running, calls the subclass's Run and stores the result as the new state. Every
 * assignment through the State setter raises the matching event. Reset and SetOwner recurse
 * through Children, so calling them on a root covers the whole tree. Reset leaves Running nodes
 * alone unless forced, which lets a composite resume where it stopped on its next traversal.
 */
using System;
using System.Collections.Generic;

using Galsavel.Framework.IO;

namespace Galsavel.Framework.AI
{
    public abstract class BaseNode
    {
        private TimeSpan currentTime;
        public virtual List<BaseNode> Children { get; private set; }
        public IAIOwner Owner { get; protected set; }
        private NodeState _state;

        public BaseNode()
        {
            State = NodeState.Ready;
            Children = new List<BaseNode>();
        }

        public NodeState Traverse(TimeSpan currentTime)
        {
            // Subclasses read this through CurrentTime and pass it on to their children.
            this.currentTime = currentTime;

            // Aw no. This AI node is ALREADY visiting :c
            // Usually this would be due to something not being reset...
            // Nevertheless, "ignore" this visit and keep the AI tree running.
            if (State != NodeState.Ready && State != NodeState.Running)
            {
                string msg = string.Format("Traverse was called on an AI node '{0}' with state '{1}'.", ToString(), State);
                if (Owner != null)
                    msg += string.Format(" Owner was '{0}'.", Owner.ToString());

                Dev.WriteLine(LogType.Warning, msg);
            }
            
            // A Running node keeps its state, so Run can tell a resumed run from a fresh one; the
            // selectors check for Visiting to restart at their first child.
            if (State != NodeState.Running)
                State = NodeState.Visiting;
            NodeState ret = Run();
            // Run may already have set State itself, as the selectors do with Running; this
            // assignment sets it again and raises the event once more.
            State = ret;

            return ret;
        }
        public abstract NodeState Run();

        public virtual void Reset()
        {
            Reset(false);
        }
        public virtual void Reset(bool forced)
        {
            // Only reset if nessesary!
            if (State != NodeState.Running || forced)
                State = NodeState.Ready;
            // Propegate down the tree to ALL children!
            foreach (BaseNode child in Children)
                child.Reset(forced);
        }

        public void Add(BaseNode node)
        {
            Children.Add(node);
        }
        public void Remove(BaseNode node)
        {
            Children.Remove(node);
        }

        /// <summary>
        /// Passing null detaches the whole subtree, as AIContainer does for a replaced root.
        /// </summary>
        public void SetOwner(IAIOwner owner)
        {
            Owner = owner;
            foreach (BaseNode child in Children)
                child.SetOwner(owner);
        }

        /// <summary>
        /// Builds a dump with one line per node, indented by one tab per depth level below the
        /// starting tabs count.
        /// </summary>
        public string ReportState(bool tab = true, int tabs = 0)
        {
            string ret = "";
            for (int i = 0; i < tabs; ++i)
                ret += "\t";
            ret += ToString();

            foreach (BaseNode node in Children)
                ret += Environment.NewLine + node.ReportState(tab, tabs + 1);

            return ret;
        }
        public override string ToString()
        {
            string str = GetType().Name;
            if (Owner != null && !string.IsNullOrEmpty(Owner.Name))
                str += ":" + Owner.Name;
            str += " (State: " + State.ToString() + ")";

            return str;
        }
        /// <summary>
        /// Counts this node plus all its descendants, so a leaf returns 1.
        /// </summary>
        public int CountNodes()
        {
            int ret = 0;

            foreach (BaseNode node in Children)
                ret += node.CountNodes();

            return ret + 1;
        }

        public TimeSpan CurrentTime
        {
            get { return currentTime; }
            set { currentTime = value; }
        }
        /// <summary>
        /// Requires an Owner, since it reads the owner's generator.
        /// </summary>
        protected System.Random Random
        {
            get { return Owner.Random; }
        }
        public NodeState State
        {
            get { return _state; }
            // The field is written before the event fires, so handlers see the new state; events
            // fire even when the value does not change.
            protected set
            {
                _state = value;
                switch (value)
                {
                    case NodeState.Failed: if (OnFail != null) OnFail(this); break;
                    case NodeState.Ready: if (OnReady != null) OnReady(this); break;
                    case NodeState.Running: if (OnRunning != null) OnRunning(this); break;
                    case NodeState.Success: if (OnSuccess != null) OnSuccess(this); break;
                    case NodeState.Visiting: if (OnVisit != null) OnVisit(this); break;
                }
            }
        }

        #region EVENTS

        public event ReadyEventHandler OnReady;
        public event VisitingEventHandler OnVisit;
        public event RunningEventHandler OnRunning;
        public event SuccessEventHandler OnSuccess;
        public event FailEventHandler OnFail;

        #endregion
    }
}
