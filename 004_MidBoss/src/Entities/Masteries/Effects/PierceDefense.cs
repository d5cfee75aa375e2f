/*
 * Mastery effect for non-proc physical hits. It sets the caller's piercing flag through the ref
 * parameter, announces the proc, adds a "Pierce" particle and returns true only when it fired.
 */
using MidBoss.Attributes;
using MidBoss.Combat;

namespace MidBoss.Entities.Masteries.Effects
{
	public class PierceDefense : MasteryEffect
	{
		#region Properties

		public override string Name { get { return "Pierce defense"; } }

		public override bool IsAttack { get { return true; } }

		#endregion

		public override bool OnHitCheckPiercing(IMobile attacker, IAttackable victim, DamageType damageType, ref bool piercing, bool isProc, bool isReroll, bool isAoE, bool isRanged)
		{
			if (isProc) return false;

			if (damageType == DamageType.Physical)
			{
                // The flag is written through ref, so the change reaches the caller that passed it
                // in. For other damage types the flag is left as it was.
                piercing = true;
				ItemMastery.ShowActivationMessage(attacker, victim, this, isReroll);
				Engine.DamageParticles.Add("Pierce", attacker, isReroll);
				return true;
			}

			return false;
		}
	}
}
