/*
 * Guts absorbs part of the incoming damage by lowering the ref damage. It turns each absorbed
 * point into two stamina, then logs the result, shows the activation message and adds a particle.
 */
using Galsavel.Framework;
using MidBoss.Combat;
using MidBoss.GUI;

namespace MidBoss.Entities.Masteries.Effects
{
	public class Guts : MasteryEffect
	{
		public override string Name { get { return "Guts"; } }
		public override bool IsAttack { get { return false; } }

		public override bool OnTakeDamage(IMobile source, IMobile attacker, DamageType damageType, ref int damage, bool critical, bool isProc, bool isReroll, bool isAoE, bool isRanged)
		{
			// Absorbs 30%, rounded up, but never lets damage drop below 1. For 10 damage it
			// absorbs min(3, 9) = 3, leaving 7 and giving 6 stamina; for 1 damage min(1, 0) = 0,
			// so nothing fires.
			int absorbed = System.Math.Min(Calc.Ceiling(damage * 0.3), damage - 1);

			if (absorbed <= 0)
			{
				return false;
			}

			damage = damage - absorbed;

			int converted = absorbed * 2;
			source.Stamina.Current += converted;

			ItemMastery.ShowActivationMessage(source, null, this, isReroll);
			GameLog.Write(Engine.Colors.GetLogColor(true, source), source.FormatName() + " absorbed " + absorbed + " damage and converted it into " + converted + " stamina.");

			Engine.DamageParticles.Add("Guts", source, isReroll);

			return true;
		}
	}
}
