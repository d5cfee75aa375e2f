/*
 * A game action that pauses play until a callback reports it done, or until a fixed duration has
 * passed since Timing.GameTime was recorded at Start. Subclasses read StartTime to compute
 * progress. OnUpdate receives the time since start on each Update.
 */
using System;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using MidBoss.Entities;

namespace MidBoss.Combat
{
	public class PauseAction : GameAction
	{
		protected Func<bool> endedFunc;
		private TimeSpan duration;
		private TimeSpan startTime;
		public Action<TimeSpan> OnUpdate;

		public PauseAction(IMobile source, Func<bool> ended)
			: base(source) {
			this.endedFunc = ended;
		}

		public PauseAction(IMobile source, TimeSpan duration)
			: base(source) {
			this.duration = duration;
		}

		public override void Update(TimeSpan totalGameTime) {
			// Before Start, startTime is zero, so the span passed here is the total game time.
			OnUpdate?.Invoke(totalGameTime - startTime);
		}

		public override void Start() {
			base.Start();
			this.startTime = Timing.GameTime;
		}

		public override bool Ended {
			get {
				if (base.Ended) { return true; }
				else if (endedFunc != null) {
					// When a callback is set, it alone decides the end, and the duration is left
					// at zero.
					return endedFunc();
				}
				return (Timing.GameTime - startTime) >= this.duration;
			}
		}

		public override bool Pauses {
			get {
				return true;
			}
		}

		public TimeSpan StartTime {
			get { return this.startTime; }
		}

		public TimeSpan Duration {
			get { return this.duration; }
		}
	}
}
