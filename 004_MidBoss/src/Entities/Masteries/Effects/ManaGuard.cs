/*
 * Mana guard takes 30% of the incoming damage, rounded up and capped to leave at least 1, out of
 * the ref damage and restores that much mana. For example, 7 damage absorbs min(3, 6) = 3, leaving
 * 4 and giving 3 mana; 1 damage absorbs nothing and returns false.
 */
using Galsavel.Framework;
using MidBoss.Combat;
using MidBoss.GUI;

namespace MidBoss.Entities.Masteries.Effects
{
	public class ManaGuard : MasteryEffect
	{
		public override string Name { get { return "Mana guard"; } }
		public override bool IsAttack { get { return false; } }

		public override bool OnTakeDamage(IMobile source, IMobile attacker, DamageType damageType, ref int damage, bool critical, bool isProc, bool isReroll, bool isAoE, bool isRanged)
		{
			int absorbed = System.Math.Min(Calc.Ceiling(damage * 0.3), damage - 1);

			if (absorbed <= 0)
			{
				return false;
			}

			damage = damage - absorbed;

			source.GainMana(absorbed);

			ItemMastery.ShowActivationMessage(source, null, this, isReroll);
			GameLog.Write(Engine.Colors.GetLogColor(true, source), source.FormatName() + " absorbed and converted " + absorbed + " damage into mana.");

			Engine.DamageParticles.Add("M.Guard", source, isReroll);

			return true;
		}
	}
}
