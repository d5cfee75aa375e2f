/*
 * Mastery effect that works when the holder takes damage rather than when it attacks, and reports
 * its strength as a damage reduction value.
 */
using MidBoss.Combat;
using MidBoss.Attributes;

namespace MidBoss.Entities.Masteries.Effects
{
	[Mastery(Name = "Guard")]
	public class Block : MasteryEffect
	{
		#region Properties

		public override string Name { get { return "Block"; } }

		public override bool IsAttack { get { return false; } }

		#endregion

		public override double GetDamageReduction(IMobile source, IMobile attacker, DamageType damageType, bool critical, bool isProc, bool isReroll, bool isAoE, bool isRanged)
		{
			// For physical or magical damage it announces the proc and returns 1. Any other type
			// only adds a "Block" particle and returns 0.
			if (damageType == DamageType.Physical || damageType == DamageType.Magical)
			{
				ItemMastery.ShowActivationMessage(source, null, this, isReroll);
				return 1;
			}

			Engine.DamageParticles.Add("Block", source, isReroll);
			return 0;
		}
	}
}
