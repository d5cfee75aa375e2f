/*
 * A teleport ability that queues a blink animation and picks the destination only when that
 * animation starts. Cast on itself, it jumps to a random reachable tile in line of sight within
 * seven tiles. When the player has the TemporalRing bonus and at least 20 mana, Blink becomes
 * ground-targeted and costs 20 in total. If the move is impossible at start time, the animation is
 * cancelled and the mana is refunded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Xna.Particles;
using Galsavel.Framework.Time;
using MidBoss.Attributes;
using MidBoss.Graphics;
using MidBoss.Combat;
using MidBoss.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.Entities.Abilities
{
	[Ability(ItemSuffix = "Teleportation")]
	public class Blink : Ability
    {
		protected override string UseSoundAsset => "sound_magic";

		/// <summary>
		/// Positional arguments: not innate, not passive, targeted, range 0, no stamina, 4 mana,
		/// targets self, not always known, ends the turn, not an attack, usable by NPCs, and cannot
		/// target static objects.
		/// </summary>
		public Blink(IMobile owner)
			: base(owner, "Blink", "abilityicon_blink", false, false, true, 0, 0, 4, true, false, true, false, true, false)
		{
		}

		public override bool Target(IAttackable target, IMobile source)
		{
			// An entity target becomes a one-tile area at its position.
			return TargetAoE(target.Position, source, Enumerable.Repeat(target.Position, 1));
		}

		public override bool TargetAoE(Point target, IMobile source, IEnumerable<Point> area)
		{
			if (source == null || source.IsDead || source.World == null)
				return false;

			// This check runs again in Started, because the tile can be taken before the animation
			// begins.
			if (target != source.Position && !source.CanMoveTo(target))
				return false;

			BlinkAnimation anim = new BlinkAnimation(source);
			AnimationAction action = new AnimationAction(source, anim);

			action.OnStart += (a) => Started(a, target, source);

			ActiveActions.AddToQueue(action);
			return true;
		}

		private void Started(GameAction action, Point target, IMobile source)
		{
			if (source == null || source.IsDead || source.World == null)
			{
				action.Cancel();
				return;
			}

			// The full cost for this target, used as the refund amount on failure.
			int manaCost = this.ManaCost + this.GetExtraManaCost(target);
			if (target != source.Position && !source.CanMoveTo(target))
			{
				action.Cancel();
				source.Mana.Current += manaCost; // if the intended tile already has an entity on it, refund mana
				if (source.IsPlayer)
					GameLog.Write("Blink failed.");
				return;
			}

			GameLog.Write(Engine.Colors.GetLogColor(true, source), $"{Entity.FormatName(source)} used {Name}.");

			Point dest;
			if (target == source.Position)
			{
				List<Point> cells = new List<Point>();
				// Scans a 15×15 square centred on the source. From (10,10) that covers columns and
				// rows 3 to 17, which is 225 tiles.
				for (int col = source.X - 7; col <= source.X + 7; col++)
				{
					for (int row = source.Y - 7; row <= source.Y + 7; row++)
					{
						Point pt = new Point(col, row);
						if (source.CanMoveTo(pt) && source.World.LineOfSight(source.Position, pt))
							cells.Add(pt);
					}
				}
				cells.Remove(source.Position);

				// With no candidate tile, the destination stays the source's own tile, and that
				// tile goes through the CanMoveTo check below.
				dest = source.Position;
				if (cells.Count > 0)
					dest = cells[source.Random.Next(cells.Count)];
			}
			else
				dest = target;
			
			((BlinkAnimation)(action as AnimationAction).Animation).Destination = dest;

			// Cancellation and refund apply to any source, but only the player's failure is logged
			// and ends the method early.
			if (!source.CanMoveTo(dest))
			{
				action.Cancel();
				source.Mana.Current += manaCost; // if the intended tile already has an entity on it, refund mana
				if (source.IsPlayer)
				{ 
					GameLog.Write("Blink failed.");
					return;
				}
			}

			if (source != null && source.IsPlayer && Engine.Player != null && Engine.Player.Stats != null)
				Engine.Player.Stats.IncrementTilesMoved(1);
		}

		public override int GetExtraManaCost(IAttackable target)
		{
			if (target != null)
				return this.GetExtraManaCost(target.Position);

			return 0;
		}

		public override int GetExtraManaCost(Point targetPos)
		{
			if (this.Owner == null)
				return 0;

			if (targetPos == this.Owner.Position)
				return 0;

			// Ground-targeting another tile raises the total to 20. With the base cost of 4, the
			// extra is 16. Aiming at one's own tile adds nothing.
			return 20 - this.ManaCost;
		}

		protected override string GetDesc()
		{
			return "Teleports you to a random location within line of sight.";
		}

		public override bool TargetSelf
		{
			get
			{
				// With the TemporalRing bonus and at least 20 mana, this returns false and
				// GroundTarget returns true, which together switch Blink from a self-cast to a
				// ground-targeted spell.
				if (this.Owner != null && this.Owner.IsPlayer && Engine.Player.HasUniqueBonus(Items.UniqueBonusType.TemporalRing)
					&& Engine.Player.Mobile != null && Engine.Player.Mobile.Mana != null && Engine.Player.Mobile.Mana.Current >= 20)
					return false;

				return base.TargetSelf;
			}
		}

		public override bool GroundTarget
		{
			get
			{
				if (this.Owner != null && this.Owner.IsPlayer && Engine.Player.HasUniqueBonus(Items.UniqueBonusType.TemporalRing)
					&& Engine.Player.Mobile != null && Engine.Player.Mobile.Mana != null && Engine.Player.Mobile.Mana.Current >= 20)
					return true;

				return base.GroundTarget;
			}
		}

		public override string CardText => "Blinking in and out of existence";
	}
}
