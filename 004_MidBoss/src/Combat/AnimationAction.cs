/*
 * Runs a given Animation as a GameAction that pauses the game, passing start, finish and cancel on
 * to that animation. The action counts as ended once cancelled, once the animation ends, or when
 * it has no animation.
 */
using System;
using MidBoss.Graphics;
using MidBoss.Entities;

namespace MidBoss.Combat
{
    /// <summary>
    /// An action with a custom animation. Use sparingly (only when the mob does not already have this
    /// animation!)
    /// </summary>
    public class AnimationAction : GameAction
    {
		public AnimationAction(IMobile source, Animation animation) : base(source)
		{
			Animation = animation;
		}

		public override void Update (TimeSpan totalGameTime)
		{
		    // The cast to object makes this a reference check, so the animation is not updated
		    // here while it is the source mob's current animation.
		    if (Source == null || (object)Source.Animation != (object)Animation)
				Animation.Update(totalGameTime);
		}

		public override void Start ()
		{
			base.Start ();
			// This guard keeps an animation that was already started from being started again.
			if (!Animation.Started)
				Animation.Start();
		}

		public override void Finish ()
		{
            base.Finish ();
			if (!Animation.Finished)
				Animation.Finish();
		}
        public override void Cancel()
        {
            base.Cancel();
            if (Animation != null)
                Animation.Cancel();
        }

		public Animation Animation { get; set; }

		public override bool Ended {
			get {
				// A null animation counts as ended, so the action never waits on a missing
				// animation.
				return base.Ended || Animation == null || Animation.Ended;
			}
		}

		public override bool Pauses {
			get {
				return true;
			}
		}
    }
}
