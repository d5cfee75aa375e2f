using System;
using MidBoss.Entities;

namespace MidBoss.Combat
{
    /// <summary>
    /// A GameAction is an action on a timeline that specifies activity occurring during part
    /// of a mob's turn. Several GameActions may occur in parallel, and are derived from base efforts.
    /// </summary>
	public abstract class GameAction
	{
        public GameAction(IMobile source)
        {
            _source = source;
            RemoveOnSourceDeath = true;
            ActiveActions.ActionCreated(this);
        }

        public virtual void Start()
        {
            started = true;

            if (!onStartCalled)
            {
                onStartCalled = true;
                ActionStartHandler handler = OnStart;
                if (handler != null)
                    handler(this);
            }
        }


        /// <summary>
        /// True if the source mob phases out. Doesn't automatically remove the object from the queue.
        /// </summary>
        public bool RemoveOnSourceDeath { get; set; }

        public virtual void Finish()
        {
            if (!onFinishCalled)
            {
                onFinishCalled = true;
                ActionFinishHandler handler = OnFinish;
                if (handler != null)
                    handler(this);
            }
        }
        public virtual void Cancel()
        {
            Cancelled = true;
        }
        public abstract void Update(TimeSpan totalGameTime);

        public bool Cancelled { get; protected set; }

        public event ActionStartHandler OnStart;
        public event ActionFinishHandler OnFinish;

        /// <summary>
        /// Returns true if the action has been terminated (due to success, failure, or some other force). Child classes should include <c>base.Ended</c>
        /// to ensure that the termination status is updated.
        /// </summary>
		public virtual bool Ended { get { return Cancelled; }  }

        /// <summary>
        /// Gets the mobile that dispatched this action.
        /// </summary>
        /// <value>The source.</value>
		public IMobile Source { get { return _source; } }

        private IMobile _source;

        /// <summary>
        /// Gets the next action on the timeline, if any.
        /// </summary>
        /// <value>The next.</value>
        public GameAction Next { 
            get {
                return next;
            }
            set {
                next = value;
                if (value != null)
                    value._IsNext = true;
            }
        }
        GameAction next;
        
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="MidBoss.Combat.GameAction"/> is
        /// a continuation of a previous action.
        /// </summary>
        /// <value><c>true</c> if is next; otherwise, <c>false</c>.</value>
        public bool _IsNext { get; set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="MidBoss.Combat.GameAction"/> has started.
        /// </summary>
        /// <value><c>true</c> if started; otherwise, <c>false</c>.</value>
        public bool Started { get { return started; } }
        protected bool started = false;

        /// <summary>
        /// Returns true if a call to <see cref="Finish()"/> has been issued.
        /// </summary>
        public bool FinishCalled { get { return onFinishCalled; } }

        /// <summary>
        /// Returns true if the action pauses the game while it plays.
        /// </summary>
        public abstract bool Pauses { get; }

        bool onStartCalled = false;
        bool onFinishCalled = false;

        /// <summary>
        /// If true, no turn display will be shown for this action.
        /// </summary>
        public bool HideTurnDisplay { get; set; }
	}

    public delegate void ActionStartHandler(GameAction action);
    public delegate void ActionFinishHandler(GameAction action);
}
