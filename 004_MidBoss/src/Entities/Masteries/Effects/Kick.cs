/*
 * Kick answers a direct physical melee hit on a target within reach by queuing a separate kick
 * attack marked as a proc. The target is checked again when the queue starts the kick.
 * GetBonusDamage derives a pair of bonus values from a pair of boots' hazard and rarity, and gives
 * zeros when there are no boots.
 */
using System;
using Galsavel.Framework;
using MidBoss.Combat;
using MidBoss.Items;

namespace MidBoss.Entities.Masteries.Effects
{
	public class Kick : MasteryEffect
	{
		public override string Name { get { return "Kick attack"; } }
		public override bool IsAttack { get { return true; } }

		public override bool OnHit(IMobile source, IAttackable victim, DamageType damageType, bool critical, bool isProc, bool isReroll, bool isAoE, bool isRanged)
		{
			// Procs, area hits and ranged hits never trigger a kick.
			if (isProc || isAoE || isRanged)
			{
				return false;
			}

			if (Entity.InRange(source.Position, victim.Position, source.Reach))
			{
				switch (damageType)
				{
					case DamageType.Physical:
						{
							var attack = new KickAttack(source, victim) {IsProc = true};
							attack.OnStart += a => Started(attack, isReroll);
							ActiveActions.AddToQueue(attack);
							return true;
						}
				}
			}

			return false;
		}

		/// <summary>
		/// Runs when the queued kick starts. The target is rechecked at that point, and an invalid
		/// target cancels the kick with no message and no particle.
		/// </summary>
		private void Started(KickAttack attack, bool isReroll)
		{
			var source = attack.Source;
			var target = attack.Target;

			if (BaseAttack.IsValidTarget(target, source) == false)
			{
				attack.Cancel();
				return;
			}

			ItemMastery.ShowActivationMessage(source, target, this, isReroll);

			attack.Resolve();
			Engine.DamageParticles.Add("Kick", source, isReroll);
		}

		public static Tuple<int, int> GetBonusDamage(IMobile source, IEquippable boots)
		{
			if (boots == null)
			{
				return new Tuple<int, int>(0, 0);
			}

			return GetBonusDamage(source, boots.Hazard, boots.RarityCategory);
		}

		public static Tuple<int, int> GetBonusDamage(IMobile source, int hazard, ItemRarity rarity)
		{
			// Seed 0 makes the result the same for a given hazard and rarity. The rarity is also
			// added to the hazard level, and the second value is twice the first.
			var itemRandom = new Galsavel.Framework.Random.Xorshift(0);

			int dmgBoost = ItemFactory.DmgBoost(itemRandom, hazard + (int)rarity, rarity);
			return new Tuple<int, int>(dmgBoost, dmgBoost * 2);
		}
	}
}
