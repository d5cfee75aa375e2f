/*
 * Lifts the parent along a hop curve over the duration, 32 height units in 0.2 s by default. Each
 * frame it writes the floored hop height to the entity, and Finish resets it to 0.
 */
using System;
using Galsavel.Framework;
using MidBoss.Entities;

namespace MidBoss.Graphics
{
	public class HopAnimation : Animation
	{
		private Hop hop;
		private double height;

		public HopAnimation (IEntity entity, double height = 32, AnimationType type = AnimationType.Idle, double duration = 0.2) : base (type, entity, TimeSpan.FromSeconds (duration))
		{
			this.height = height;
		}

		public override void Start ()
		{
			base.Start ();
			// The hop is built in Start, so each start begins a fresh curve over the full
			// Duration.
			hop = new Hop (height, Duration);
		}

		public override void Animate (TimeSpan elapsed)
		{
			base.Animate (elapsed);
			hop.Update (elapsed);
			Parent.Height = (int)Calc.Floor (hop.Height);
		}

		public override void Finish ()
		{
			base.Finish ();
			Parent.Height = 0;
		}
	}
}
