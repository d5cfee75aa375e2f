/*
 * On non-ranged hits, absorbs part of the incoming damage and queues a ThornsAction that hits the
 * attacker back for half the absorbed amount.
 */
using Galsavel.Framework;
using MidBoss.Combat;
using MidBoss.GUI;

namespace MidBoss.Entities.Masteries.Effects
{
	public class Thorns : MasteryEffect
	{
		public override string Name { get { return "Thorns"; } }
		public override bool IsAttack { get { return true; } }

		public override bool OnTakeDamage(IMobile source, IMobile attacker, DamageType damageType, ref int damage, bool critical, bool isProc, bool isReroll, bool isAoE, bool isRanged)
		{
			if (isRanged)
			{
				return false;
			}

			// 30% rounded up, capped at damage - 1 so the hit still lands for at least 1: 10
			// absorbs 3, leaving 7, thorns deal max(1, 3/2) = 1; a 1-damage hit absorbs 0 and
			// returns false.
			int reflected = System.Math.Min(Calc.Ceiling(damage * 0.3), damage - 1);

			if (reflected <= 0)
			{
				return false;
			}

			damage = damage - reflected;

			int thornsDamage = System.Math.Max(1, reflected / 2);

			var thornsAction = new ThornsAction(source, attacker, thornsDamage);
			ActiveActions.InsertAction(thornsAction);

			ItemMastery.ShowActivationMessage(source, attacker, this, isReroll);
			GameLog.Write(Engine.Colors.GetLogColor(true, source), source.FormatName() + " absorbed " + reflected + " damage.");

			Engine.DamageParticles.Add("Thorns", source, isReroll);

			return true;
		}
	}
}
