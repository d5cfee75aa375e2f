/*
 * Runs a timed animation for an entity. Start enables Update, which takes the game-time difference
 * between calls, speeds it up by Engine.AttackAnimSpeed for Attack and Scaled types, and passes it
 * to Animate to add up time toward Duration. Finish raises OnFinish with the cancelled flag, and
 * Cancel sets that flag first.
 */
using System;
using Galsavel;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Time;
using Galsavel.Framework.Easing;
using MidBoss.Combat;
using MidBoss.Entities;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace MidBoss.Graphics
{
	public abstract class Animation
	{
		protected TimeSpan duration;
		IEntity parent;
		protected TimeSpan time;
		TimeSpan? lastTime;
		protected bool cancelled;
		protected bool pauses;
		AnimationType animType;
		bool started;
		bool finished;
		
		public Animation(AnimationType animType, IEntity entity, TimeSpan duration) {
			parent = entity;
			this.duration = duration;
			this.animType = animType;
		}
		
		public GameAction Next { get; set; }
		
		public event AnimationFinishedHandler OnFinish;
		
		public virtual void Update(TimeSpan totalGameTime)
		{
			if (!started)
				return;
			
			// The first update after Start only records a baseline, so its elapsed is zero and
			// time before Start never counts.
			if (lastTime == null)
				lastTime = totalGameTime;
			
			var elapsed = totalGameTime - lastTime.Value;
			lastTime = totalGameTime;
			
			// Once ended or cancelled, time stops growing, but lastTime keeps tracking game time.
			if (!cancelled && !Ended) {
				if (animType == AnimationType.Attack || animType == AnimationType.Scaled)
					elapsed = elapsed.Multiply(Engine.AttackAnimSpeed);
				Animate(elapsed);
			}
		}
		
		public virtual void Start()
		{
			started = true;
		}
		
		public virtual void Cancel()
		{
			// Set before Finish so that OnFinish reports true.
			cancelled = true;
			Finish();
		}
		
		public virtual void Finish()
		{
			finished = true;
			if (OnFinish != null)
				OnFinish(this, cancelled);
		}
		
		public virtual void Animate(TimeSpan elapsed)
		{
			time += elapsed;
		}
		
		public IEntity Parent { get { return parent; } }
		
		public bool Started { get { return started; } }
		/// <summary>
		/// Requires Started, so a zero-duration animation that hasn't started is not ended.
		/// </summary>
		public virtual bool Ended { get { return (cancelled || time >= Duration) && Started; } }
		
		public TimeSpan Elapsed { get { return time; } }
		
		public AnimationType Type { get { return animType; } set { animType = value; } }
		
		public virtual TimeSpan Duration { get { return duration; } }
		
		public bool Finished { get { return finished; } }
	}
}
