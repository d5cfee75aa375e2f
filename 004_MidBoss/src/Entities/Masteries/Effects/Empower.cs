/*
 * Adds a 0.5 damage multiplier to non-proc magical attacks, showing the activation message and
 * particle only then; procs and other damage types get 0.
 */
using MidBoss.Combat;

namespace MidBoss.Entities.Masteries.Effects
{
	public class Empower : MasteryEffect
	{
		public override string Name { get { return "Empower"; } }
		public override bool IsAttack { get { return true; } }

		public override double GetDamageMultiplier(IMobile source, IAttackable target, DamageType damageType, bool critical, bool isProc, bool isReroll, bool isAoE, bool isRanged)
		{
			if (isProc || damageType != DamageType.Magical)
			{
				return 0;
			}

			ItemMastery.ShowActivationMessage(source, target, this, isReroll);

			Engine.DamageParticles.Add("Empower", source, isReroll);

			return 0.5;
		}
	}
}
