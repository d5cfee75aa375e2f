/*
 * Mastery effect that answers a physical melee attack in reach with a free melee attack back at
 * the attacker. OnAttacked only queues that attack. Started runs when the action queue begins it,
 * checks the target again, announces the proc, resolves the hit and adds the "Counter" particle.
 */
using Microsoft.Xna.Framework;
using MidBoss.Attributes;
using MidBoss.Combat;

namespace MidBoss.Entities.Masteries.Effects
{
	public class CounterAttack : MasteryEffect
	{
		#region Properties

		public override string Name { get { return "Counter attack"; } }

		public override bool IsAttack { get { return true; } }

		#endregion

		public override bool OnAttacked(IMobile source, IMobile attacker, DamageType damageType, bool critical, bool isProc, bool isReroll, bool isAoE, bool isRanged)
		{
			// Proc, area and ranged attacks are ignored. The counter it queues is itself flagged
			// IsProc.
			if (isProc || isAoE || isRanged) return false;
			if (Entity.InRange(source.Position, attacker.Position, source.Reach) && damageType == DamageType.Physical)
			{
				var newAttack = new MeleeAttack(source, attacker, 0, true, true) { IsProc = true };
				// The isReroll value is captured here so the later message and particle can show
				// whether the proc came from a reroll.
				newAttack.OnStart += (a) => Started(newAttack, isReroll);
				ActiveActions.AddToQueue(newAttack);

				return true;
			}

			return false;
		}

		private void Started(MeleeAttack attack, bool isReroll)
		{
			var source = attack.Source;
			var target = attack.Target;

			// Time passes between queueing and starting, so the target is checked again and the
			// attack is cancelled if it is no longer valid.
			if (!BaseAttack.IsValidTarget(target, source))
			{
				attack.Cancel();
				return;
			}
			
			ItemMastery.ShowActivationMessage(source, target, this, isReroll);

			// Resolve attack
			attack.Resolve();

			Engine.DamageParticles.Add("Counter", source, isReroll);
		}
	}
}
