/*
 * Slides an entity from a tile toward the next tile in its facing direction, bouncing it with
 * chained hops. If the facing changes mid-move, the slide restarts from the shown position using
 * the remaining time.
 */
using System;
using System.Linq;
using Galsavel.Framework;
using Microsoft.Xna.Framework;
using Galsavel.Framework.Xna;
using MidBoss.Entities;

namespace MidBoss.Graphics
{
	public class MoveAnimation : Animation
	{
		public MoveAnimation(IEntity entity, Point from, bool pause = true) : base(AnimationType.Movement, entity, Engine.InstantMoves ? TimeSpan.FromTicks(1) : Engine.MoveDuration)
		{
			// Adding half a tile makes positions refer to tile centres.
			this.from = from.ToVector2() + new Vector2(.5f);
			this.sourcePos = this.from;
			this.prevDest = To;
			// Hop height grows with move duration: 0.1 s gives 3, 0.3 s gives 12, 0.2 s gives 7.5.
			hopHeight = Calc.Lerp(3, 12, duration.Subtract(TimeSpan.FromSeconds(.1)).Divide(TimeSpan.FromSeconds(.3).Subtract(TimeSpan.FromSeconds(.1))));
		}

		public Vector2 To
		{
			get
			{
				// The destination follows the parent's current direction, so it changes when the
				// entity turns.
				Vector2 translatedTile = Point.Zero.Translate(Parent.Direction).ToVector2();
				return sourcePos + translatedTile;
			}
		}

		public override void Animate(TimeSpan elapsed)
		{
			base.Animate(elapsed);
			if (To != prevDest)
			{
				// The remaining time becomes the new duration.
				duration = duration.Subtract(time);
				from = Parent.DisplayPosition;
				time = TimeSpan.Zero;
				prevDest = To;
				Parent.Height = 0;
			}
			if (!Engine.MoveAnimations)
				return;
			if (hop == null)
				hop = new Hop(hopHeight, duration.Divide(numHops));
			else if (hop.Done)
			{
				var amt = 100;
				var times = 0;
				// Replaces finished hops, carrying the overshoot into the new one, at most 100
				// times.
				while (hop.Done && times < amt)
				{
					TimeSpan previousOverTime = hop.Elapsed - hop.Duration;
					hop = new Hop(hopHeight, duration.Divide(numHops));
					hop.Elapsed = previousOverTime;
					times++;
				}
			}
			hop.Update(elapsed);
			Parent.DisplayPosition = Vector2.Lerp(from, To, Calc.Clamp((float)time.Divide(duration), 0, 1));
			Parent.Height = Calc.Round(hop.Height);
		}

		public override void Finish()
		{
			base.Finish();
			// Unless cancelled, snaps the entity to the destination and to the ground.
			if (!cancelled)
			{
				if (Engine.MoveAnimations)
					Parent.DisplayPosition = To;
				Parent.Height = 0;
			}
		}

		private Vector2 sourcePos, from, prevDest;
		private Hop hop;

		private int numHops = 1;
		private double hopHeight = 2;
	}
}
