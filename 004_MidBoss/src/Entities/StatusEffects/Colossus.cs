/*
 * Gives the target's melee physical hits splash damage on the four tiles orthogonally next to the
 * victim. OnDealDamage rolls a separate amount for each tile from the hit's base damage range. For
 * every non-friendly attackable on that tile it queues a piercing SplashAttack. Each queued attack
 * checks its target again when it starts and cancels if the target is no longer valid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using MidBoss.Combat;
using MidBoss.Entities.Attributes;
using MidBoss.Graphics;

namespace MidBoss.Entities.StatusEffects
{
	public class Colossus : StatusEffect
	{
		const string name = "Colossus";
		const StatusStackType stacking = StatusStackType.None;

		#region Constructors

		public Colossus() : base(null, name, "status_colossus", stacking, TimeSpan.FromSeconds(0), true, true)
		{
		}

		#endregion

		#region Properties
		#region Static

		public static string BuffName
		{
			get { return name; }
		}

		public static string BuffDesc
		{
			get
			{
				return "Your physical attacks gain splash damage.";
			}
		}

		#endregion
		#endregion

		protected override string GetDesc()
		{
			return BuffDesc;
		}

		public override void OnDealDamage(IAttackable victim, DamageType damageType, bool critical, bool isProc, int baseMinDamage, int baseMaxDamage, int finalDamage, bool isRanged, IEnumerable<IEntity> allSources = null)
		{
			// Only direct, non-proc, melee physical hits on a victim that has a World produce
			// splash.
			if (damageType != DamageType.Physical ||
				isProc ||
				isRanged ||
				victim.World == null)
			{
				return;
			}

			for (int ydif = -1; ydif <= 1; ydif++)
			{
				for (int xdif = -1; xdif <= 1; xdif++)
				{
					// Skips the centre (0,0) and the four diagonals, leaving the four orthogonal
					// neighbours.
					if (Math.Abs(xdif) == Math.Abs(ydif))
					{
						continue;
					}

					var dist = new Vector2D(xdif, ydif).Length();
					// Every offset kept has length 1, so mult is always 0.3; a roll of 20 gives 6
					// splash damage.
					var mult = 0.3 / dist;

					// The Max keeps the upper bound above the lower one when both are equal, so
					// 10..10 becomes Next(10, 11).
					var dmg = Calc.Round(Target.Random.Next(baseMinDamage, Math.Max(baseMinDamage + 1, baseMaxDamage)) * mult);

					// A roll small enough to round to 0 skips the whole tile.
					if (dmg == 0)
					{
						continue;
					}

					var tile = victim.World[victim.X + xdif, victim.Y + ydif];
					foreach (var entity in tile.Entities)
					{
						var v = entity as IAttackable;
						// Skips the Colossus owner itself and anything whose AggroType is
						// Friendly.
						if (v != null &&
							v != Target &&
							v.AggroType != AggressionType.Friendly)
						{
							SplashTo(v, dmg);
						}
					}
				}
			}
		}

		void SplashTo(IAttackable attackable, int damage)
		{
			var attack = new SplashAttack(Target, attackable, damage, 0, true) { Piercing = true };
			attack.OnStart += (a) => Started(attack);
			ActiveActions.AddToQueue(attack);
		}

		/// <summary>
		/// Runs when the queued attack starts, not when it was queued. An attack whose target is no
		/// longer valid is cancelled instead of resolved.
		/// </summary>
		void Started(SplashAttack attack)
		{
			var source = attack.Source;
			var target = attack.Target;

			if (!BaseAttack.IsValidTarget(target, source))
			{
				attack.Cancel();
				return;
			}

			attack.Resolve();
		}
	}
}
