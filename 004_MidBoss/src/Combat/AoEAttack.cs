/*
 * Groups many single-target attacks into one area attack that runs them on a staggered schedule.
 * Start copies the supplied attacks into a list, flags each as area damage, and builds a parallel
 * list of start offsets. ResolveAttack stamps the start time, and from then on Update starts and
 * advances each child once its offset has elapsed. The group counts as ended when it is cancelled
 * or every child has ended. The static generators build the child attacks from every target
 * standing on tiles within range and in line of sight of a centre point.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;

using Galsavel.Framework;
using Galsavel.Framework.Xna;

using Microsoft.Xna.Framework;
using System;
using MidBoss.Entities;
using MidBoss.Steam;

#endregion

namespace MidBoss.Combat
{
	public abstract class AoEAttack : BaseAttack
	{
		#region Fields

		/// <summary>
		/// The sequence passed in at construction. Start enumerates it once into actions, and
		/// Finish enumerates it again.
		/// </summary>
		private IEnumerable<BaseAttack> attacks;

		/// <summary>
		/// Parallel lists: delays[i] is the offset from startTime at which actions[i] begins. Both
		/// stay null until Start runs.
		/// </summary>
		private List<BaseAttack> actions;
		private List<TimeSpan> delays;
		private TimeSpan startTime;

		#endregion

		#region Constructors/Destructor

		public AoEAttack(IMobile source, IEnumerable<BaseAttack> attacks)
			: base(source, null)
		{
			this.attacks = attacks;
		}

		#endregion

		/// <summary>
		/// Set this before Start. True gives each child its own random offset; false chains the
		/// offsets so children fire one after another.
		/// </summary>
		public bool RandomDelay = true;

		/// <summary>
		/// The group deals no damage of its own, so the damage hooks return zero and each child
		/// computes its own.
		/// </summary>
		protected override int CalculateDamage()
		{
			return 0;
		}

		protected override int GetMaxDamage()
		{
			return 0;
		}

		protected override int GetMinDamage(int maxDmg)
		{
			return 0;
		}

		public override void Update(TimeSpan totalGameTime)
		{
			base.Update(totalGameTime);

			// Children do not run until the base class marks this attack resolved.
			if (!resolved)
				return;

			// A null list means Start never built the schedule, so the group cancels instead of
			// failing here.
			if (actions == null)
			{
				// Something went wrong.
				Cancel();
				return;
			}

			for (int i = 0; i < actions.Count; ++ i)
			{
				BaseAttack attack = actions[i];

				// Elapsed time is measured from the moment of resolution. A child is started the
				// first time its offset passes and is updated on every later frame.
				if (totalGameTime - startTime >= delays[i])
				{
					if (!attack.Started)
						attack.Start();

					attack.Update(totalGameTime);
				}
			}
		}

		public override void Finish()
		{
			base.Finish();

			if (!Cancelled)
			{
				// Counts only children whose target is an IMobile that is dead or dying; a null
				// target fails the type test and is not counted.
				int metCondition = 0;
				foreach (BaseAttack attack in attacks)
				{
					if (attack == null || attack.Cancelled)
					{
						continue;
					}
					if (attack.Target == null || attack.Target.IsDead || attack.Target.IsDying)
					{
						if (attack.Target is IMobile)
						{
							metCondition++;
						}
					}
				}
				// Six or more such targets unlock the achievement.
				if (metCondition >= 6)
				{
					Engine.Steam.Stats.Unlock(MidBossSteam.Achievements[AchievementType.ACH_NUCLEAR_OPTION]);
				}
			}
		}

		protected override bool CheckToHit()
		{
			return true;
		}

		protected override bool CheckInvalidTarget()
		{
			return false;
		}

		protected override void ResolveAttack()
		{
			startTime = Timing.GameTime;
		}

		public override void Start()
		{
            // The guard keeps a repeated Start from rebuilding the schedule.
            if (!started)
			{
				this.actions = new List<BaseAttack>(attacks);
				this.delays = new List<TimeSpan>();

				TimeSpan delayAccum = TimeSpan.Zero;

				foreach (BaseAttack action in actions)
				{
                    action.IsAoE = true;
					if (RandomDelay)
					{
						this.delays.Add(this.GetDelay(delayRandom, false));
					}
					else
					{
						// In chained mode each child starts where the previous gap ended. For
						// example, gaps of 0.07 s and 0.09 s give offsets of 0, 0.07 and 0.16 s.
						this.delays.Add(delayAccum);

						delayAccum += this.GetDelay(delayRandom, true);
					}
				}
            }

			base.Start();
		}

		/// <summary>
		/// Uses the shared static generator rather than the argument. Random mode returns 0 to 0.35
		/// s; chained mode returns 0.05 to 0.1 s.
		/// </summary>
		protected virtual TimeSpan GetDelay(Random random, bool sequential)
		{
			if (RandomDelay)
			{
				return TimeSpan.FromSeconds(delayRandom.NextDouble() * 0.35);
			}
			else
			{
				return TimeSpan.FromSeconds(delayRandom.NextDouble() * 0.05 + 0.05);
			}
		}

		public override bool Pauses
		{
			get { return true; }
		}

		public override bool Ended
		{
			get
			{
				if (!Cancelled)
				{
					// Every child must report Ended.
					int count = actions.Where(a => !a.Ended).Count();
					return count <= 0;
				}

				return true;
			}
		}

		private static Random delayRandom = new Galsavel.Framework.Random.MersenneTwister();

		#region Set Generators

		/// <summary>
		/// Lazily yields one attack per target on each tile, skipping nulls from newFunc. The
		/// source is not excluded here.
		/// </summary>
		public static IEnumerable<BaseAttack> GetAttacks(IMobile source, Point position, int range, NewAoEAttack newFunc)
		{
			foreach (Point p in GetAoEArea(source, position, range))
			{
				foreach (IAttackable ent in source.World.GetTargets(p.X, p.Y, 1, 1, true))
				{
					BaseAttack attack = newFunc(source, ent);

					if (attack != null)
						yield return attack;
				}
			}
		}

		/// <summary>
		/// Centred on the source, and skips the source itself.
		/// </summary>
		public static IEnumerable<BaseAttack> GetAttacks(IMobile source, int range, NewAoEAttack newFunc)
		{
			foreach (Point p in GetAoEArea(source, source.Position, range))
			{
				foreach (IAttackable ent in source.World.GetTargets(p.X, p.Y, 1, 1, true))
				{
					if (ent == source)
						continue;

					BaseAttack attack = newFunc(source, ent);

					if (attack != null)
						yield return attack;
				}
			}
		}

		/// <summary>
		/// Scans the bounding square and keeps tiles whose rounded Euclidean distance is within
		/// range, which gives a disc. Yields nothing when there is no source or world.
		/// </summary>
		public static IEnumerable<Point> GetAoEArea(IMobile source, Point position, int range)
		{
			if (source != null && source.World != null)
			{
				Vector2 targetVec = new Vector2(position.X, position.Y);
				for (int y = position.Y - range; y <= position.Y + range; ++y)
				{
					for (int x = position.X - range; x <= position.X + range; ++x)
					{
						if ((Calc.Round((new Vector2(x, y) - targetVec).Length())) > range)
							continue;

						// Each tile must have line of sight to the centre.
						if (source.World.LineOfSight(new Point(x, y), position, true, true))
							yield return new Point(x, y);
					}
				}
			}
		}

		public static IEnumerable<BaseAttack> GetAttacks(IMobile source, bool pointBlank, IEnumerable<Point> area, NewAoEAttack newFunc)
		{
			foreach (Point p in area)
			{
				foreach (IAttackable ent in source.World.GetTargets(p.X, p.Y, 1, 1, true))
				{
					// pointBlank excludes the caster from its own area.
					if (pointBlank && ent == source)
						continue;

					BaseAttack attack = newFunc(source, ent);

					if (attack != null)
						yield return attack;
				}
			}
		}

		#endregion
	}
}
