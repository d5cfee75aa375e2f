/*
 * Adds a free extra melee strike when a physical melee hit lands. The strike is only tried if the
 * hit was not a proc, area-of-effect or ranged. It goes to one random creature near the victim
 * that the attacker can reach. The strike is queued rather than made at once. When it starts, the
 * target is checked again, then the strike resolves and shows its message and particles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MidBoss.Attributes;
using MidBoss.Combat;
using MidBoss.Entities.StatusEffects;
using MidBoss.Items.Equipment;

namespace MidBoss.Entities.Masteries.Effects
{
	public class Cleave : MasteryEffect
	{
		#region Properties

		public override string Name { get { return "Cleave"; } }

		public override bool IsAttack { get { return true; } }

		#endregion

		private void CleaveRandomTarget(IMobile source, List<IAttackable> targets, bool isReroll)
		{
			// The target is chosen uniformly at random, and the list must be non-empty, which
			// OnHit ensures.
			var target = targets[source.Random.Next(targets.Count)];

			var newAttack = new MeleeAttack(source, target, 0, true, true) { Animation = null, IsProc = true };
			newAttack.OnStart += (a) => Started(newAttack, isReroll);
			ActiveActions.AddToQueue(newAttack);

			// The chosen target is removed from the caller's list, so a later call with the same
			// list cannot pick it again.
			targets.Remove(target);
		}

		public override bool OnHit(IMobile source, IAttackable victim, DamageType damageType, bool critical, bool isProc, bool isReroll, bool isAoE, bool isRanged)
		{
			// The queued strike is flagged IsProc, and this check skips hits passed in as procs.
			if (isProc || isAoE || isRanged) return false;
			if (damageType == DamageType.Physical)
			{
				// This scans the 3x3 square centred on the victim: a victim at (5,5) covers x and
				// y from 4 to 6. The results are then filtered by the attacker's reach, and the
				// victim and the attacker are excluded.
				var neighbors = victim.World.GetTargets(victim.X - 1, victim.Y - 1, 3, 3)
					.Where(t => Entity.InRange(source.Position, t.Position, source.Reach) && t != victim && t != source)
					.ToList();

				if (neighbors.Count > 0)
				{
					CleaveRandomTarget(source, neighbors, isReroll);
					return true;
				}
			}

			return false;
		}

		private void Started(MeleeAttack attack, bool isReroll)
		{
			var source = attack.Source;
			var target = attack.Target;

			// Time passes between queueing and starting, so the target may no longer be valid; the
			// strike is then cancelled with no message.
			if (!BaseAttack.IsValidTarget(target, source))
			{
				attack.Cancel();
				return;
			}

			ItemMastery.ShowActivationMessage(source, target, this, isReroll);

			// Resolve attack
			attack.Resolve();

			Engine.DamageParticles.Add("Cleave", source, isReroll);
		}
	}
}
