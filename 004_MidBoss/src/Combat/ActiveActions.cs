using System;
using System.Collections.Generic;
using System.Linq;
using MidBoss.Entities;

namespace MidBoss.Combat
{
    /// <summary>
    /// The timeline of game actions (attacks, animations, pauses, scene steps): one action plays at a time,
    /// followed by its chain of next actions, then by the queued actions in order. While an action plays,
    /// the turn logic waits (see Engine.PauseLogic).
    /// </summary>
    public static class ActiveActions
    {
        private const int MaxStepsPerUpdate = 100;

        private static readonly LinkedList<GameAction> queue = new LinkedList<GameAction>();
        private static GameAction active;

        /// <summary>The action playing now, if any.</summary>
        public static GameAction ActiveAction { get { return active; } }

        public static bool HasActiveAction { get { return active != null; } }

        /// <summary>The actions waiting to play.</summary>
        public static IEnumerable<GameAction> Queued { get { return queue; } }

        /// <summary>How many actions have been made since the game started.</summary>
        public static long CreatedCount { get; private set; }

        /// <summary>
        /// Called by each new action.
        /// </summary>
        public static void ActionCreated(GameAction action)
        {
            CreatedCount++;
        }

        /// <summary>
        /// Adds an action at the end of the queue; it plays at once when nothing else does.
        /// </summary>
        public static void AddToQueue(GameAction action)
        {
            if (action == null)
                return;
            queue.AddLast(action);
            if (active == null)
                Advance();
        }

        /// <summary>
        /// Puts an action first in the queue, to play right after the current one.
        /// </summary>
        public static void InsertAction(GameAction action)
        {
            if (action == null)
                return;
            queue.AddFirst(action);
            if (active == null)
                Advance();
        }

        /// <summary>
        /// Plays an action now; the action it interrupts goes back to the front of the queue.
        /// </summary>
        public static void InsertActive(GameAction action)
        {
            if (action == null)
                return;
            if (active != null && active != action && !active.Ended)
                queue.AddFirst(active);
            queue.Remove(action);
            Activate(action);
        }

        /// <summary>
        /// Plays an action now when nothing plays, or else right after the current chain of actions.
        /// </summary>
        public static void MakeActive(GameAction action)
        {
            if (action == null || action == active)
                return;
            if (active == null)
            {
                queue.Remove(action);
                Activate(action);
                return;
            }
            GameAction last = active;
            while (last.Next != null)
            {
                if (last.Next == action)
                    return;
                last = last.Next;
            }
            last.Next = action;
        }

        /// <summary>
        /// Drops the waiting actions of a mobile that leaves the game (and the playing one too when asked).
        /// </summary>
        public static void RemoveFrom(IMobile mobile, bool includeActive = false)
        {
            if (mobile == null)
                return;
            foreach (GameAction action in queue.Where(a => a.Source == mobile && a.RemoveOnSourceDeath).ToList())
            {
                queue.Remove(action);
                action.Cancel();
            }
            if (includeActive && active != null && active.Source == mobile && active.RemoveOnSourceDeath)
            {
                active.Cancel();
                active.Finish();
                active = null;
                Advance();
            }
        }

        /// <summary>
        /// Cancels the playing action and everything that waits.
        /// </summary>
        public static void Clear()
        {
            if (active != null)
                active.Cancel();
            active = null;
            foreach (GameAction action in queue)
                action.Cancel();
            queue.Clear();
        }

        /// <summary>
        /// Plays the current action; when it ends, its next action or the next queued one takes over.
        /// </summary>
        public static void Update(TimeSpan totalGameTime)
        {
            for (int step = 0; step < MaxStepsPerUpdate && active != null; step++)
            {
                if (!active.Started)
                    active.Start();
                if (!active.Ended)
                    active.Update(totalGameTime);
                if (!active.Ended)
                    return;
                GameAction ended = active;
                ended.Finish();
                active = null;
                if (ended.Next != null && !ended.Next.Cancelled)
                    Activate(ended.Next);
                else
                    Advance();
            }
        }

        private static void Advance()
        {
            while (active == null && queue.Count > 0)
            {
                GameAction next = queue.First.Value;
                queue.RemoveFirst();
                if (!next.Cancelled)
                    Activate(next);
            }
        }

        private static void Activate(GameAction action)
        {
            active = action;
            if (!action.Started)
                action.Start();
        }
    }
}
