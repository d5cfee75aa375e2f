/*
 * Mana sheathe halves a positive ref mana cost with integer division, but never below 1, and
 * leaves the stamina cost untouched; for example, 5 becomes 2 and 1 stays 1.
 */
using MidBoss.Entities.Abilities;

namespace MidBoss.Entities.Masteries.Effects
{
	public class ManaSheathe : MasteryEffect
	{
		public override string Name { get { return "Mana sheathe"; } }
		public override bool IsAttack { get { return false; } }

		public override bool OnUseAbility(IMobile source, Ability ability, ref int manaCost, ref int staCost, bool isReroll)
		{
			if (manaCost <= 0)
			{
				return false;
			}

			manaCost = System.Math.Max(1, manaCost / 2);

			ItemMastery.ShowActivationMessage(source, null, this, isReroll);

			Engine.DamageParticles.Add("Sheathe", source, isReroll);

			return true;
		}
	}
}
