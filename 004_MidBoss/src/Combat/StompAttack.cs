/*
 * StompAttack is one stomp hit that knocks its target directly away from the stomp origin. The
 * distance depends on the target's size or fixity, and the target stops at the last tile the world
 * lets it enter. Start rolls to-hit before the base start, so a miss drops the knockback animation
 * and a hit on the player adds the knocked distance to the player's tile stats. StompAoE groups
 * these hits and plays two impact sounds pitched by the stomper's size before resolving them.
 */
using System;
using System.Collections.Generic;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using MidBoss.Entities;
using MidBoss.Entities.Abilities;
using MidBoss.Graphics;
using Galsavel.Framework;
using Galsavel.Framework.Random;
using Point = Microsoft.Xna.Framework.Point;

namespace MidBoss.Combat
{
	public class StompAttack : MeleeAttack
	{
		Point origin;

		public StompAttack(IMobile source, IAttackable target, Point origin)
			: base(source, target, -Stomp.MissChance, true, true) {
			Verb = "stomped";
			this.origin = origin;
			// The animation gets GetKnockbackDest as a delegate rather than a fixed point.
			Animation = new KnockbackAnimation(this, GetKnockbackDest);
			AoEAnimated = true;
		}

		public Point GetKnockbackDest() {
			int dist = GetKnockbackDistance(Target);
			if (dist <= 0) {
				return Target.Position;
			}

			// For a small target at (5,3) with the origin at (4,3), dir is (1,0) and dist is 3,
			// giving dest (8,3).
			Vector2 dir = (Target.Position.ToVector2() - origin.ToVector2());
			dir.Normalize();

			Vector2 dest = Target.Position.ToVector2() + (dir * dist);

			Point point = new Point(Calc.Round(dest.X), Calc.Round(dest.Y));
			Point fromPos = Target.Position;
			// Walks tile by tile toward dest and keeps the last tile the world accepted, so a wall
			// at (7,3) yields (6,3).
			GridRay ray = new GridRay(Target.Position, point);
			while (!ray.Done) {
				Point nextPos = ray.Step();

				// Skips the target's own tile if the ray yields it.
				if (nextPos == Target.Position) { continue; }

				// nextPos is passed by ref, so the tile stored in fromPos is whatever CanMoveTo
				// leaves there.
				if (!Target.World.CanMoveTo(Target, fromPos, ref nextPos, allowPosessionMove: true)) {
					break;
				}

				fromPos = nextPos;
			}

			return fromPos;
		}

		public override void Start() {
			// The hit is decided here, before base.Start, so the animation and stats can depend on
			// it.
			wasHit = CheckToHit();
			if (!wasHit.Value) {
				Animation = null;
			} else if (Target != null && Target.IsPlayer) {
				Vector2 targetPos = GetKnockbackDest().ToVector2();
				// The straight-line knockback length, rounded, is counted as tiles moved by the
				// player.
				float realDist = (Target.Position.ToVector2() - targetPos).Length();
				int roundRealDist = Calc.Round(realDist);
				if (Engine.Player != null && Engine.Player.Stats != null) {
					Engine.Player.Stats.IncrementTilesMoved(roundRealDist);
				}
			}
			base.Start();
		}

		protected override int CalculateDamage(int baseMinDmg, int baseMaxDmg, int baseDefense) {
			return base.CalculateDamage(Calc.Round(baseMinDmg * Stomp.MinDamageFactor), Calc.Round(baseMaxDmg * Stomp.MaxDamageFactor), baseDefense);
		}

		/// <summary>
		/// Tiny and Small mobiles move 3 tiles, Medium and Large 2, Huge 1, and any other size 3.
		/// Movable destructible objects move 2, fixed ones 0, and anything else 2.
		/// </summary>
		public static int GetKnockbackDistance(IAttackable entity) {
			if (entity is IMobile) {
				IMobile mob = (IMobile)entity;
				switch (mob.Size) {
					case EntitySize.Tiny:
					case EntitySize.Small:
						return 3;
					case EntitySize.Medium:
					case EntitySize.Large:
						return 2;
					case EntitySize.Huge:
						return 1;
				}
				return 3;
			} else if (entity is IDestructibleObject) {
				IDestructibleObject obj = (IDestructibleObject)entity;
				if (!obj.Fixed) { return 2; }
				return 0;
			}
			return 2;
		}

		public override IWeaponEmitter CreateWeaponTrailEmitter() {
			// It looks dumb if there's a short trail behind the guy too.
			return null;
		}

		public override bool Pauses { get { return false; } }
	}

	public class StompAoE : PhysicalAoEAttack
	{
		public Point Origin;

		protected override string PreSoundAsset => null;


		public StompAoE(IMobile source, Point stompOrigin, IEnumerable<BaseAttack> attacks)
			: base(source, attacks)
		{
			this.Origin = stompOrigin;
			RandomDelay = false; // we want to play the stomp sound immediately.
		}

		public override bool Resolve() {
			// Audio is pitched up a little for smaller stompers, down for larger ones.
			// This is so that the animation of the attack looks more convincing.
			float pitch = 0;
			// Medium stompers keep a pitch of 0.
			switch (Source.Size) {
				case EntitySize.Tiny:
					pitch = 0.5f;
					break;
				case EntitySize.Small:
					pitch = 0.25f;
					break;
				case EntitySize.Large:
					pitch = -0.25f;
					break;
				case EntitySize.Huge:
					pitch = -0.5f;
					break;
			}

			// A quiet boom and a full-volume body slam are both played at the size pitch, and
			// either is skipped if its sound is not found.
			Galsavel.Framework.Xna.Audio.Sound blockStopSound = Resources.GetSound("sound_bigboom");
			blockStopSound?.Play(0.3f, 0, pitch);
			Galsavel.Framework.Xna.Audio.Sound compressSound = Resources.GetSound("sound_bodyslam");
			compressSound?.Play(1f, 0, pitch);

			// Both sounds start before the grouped attacks resolve.
			return base.Resolve();
		}
	}
}
