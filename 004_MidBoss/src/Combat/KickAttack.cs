/*
 * Computes kick damage for players and monsters. The public overload sums buff multipliers and
 * hands base melee damage to the core overload, which adjusts the multiplier for Gore and returns
 * a min and max range. For the player, hand-held gear is unequipped while damage and mastery bonus
 * are read, then put back. Monsters use seventy percent of their base range.
 */
using Galsavel.Framework;
using Microsoft.Xna.Framework;
using MidBoss.Entities;
using MidBoss.Entities.Abilities;
using MidBoss.Entities.Masteries.Effects;
using MidBoss.Entities.StatusEffects;
using MidBoss.Graphics;
using MidBoss.Items;
using System;
using System.Collections.Generic;
using System.Linq;
using Gore = MidBoss.Entities.StatusEffects.Gore;

namespace MidBoss.Combat
{
	public class KickAttack : MeleeAttack
	{
		public KickAttack(IMobile source, IAttackable target) 
			: base(source, target) {
			this.Verb = "kicked";
		}

		/// <summary>
		/// The multiplier starts at 1, so one buff giving 0.5 makes it 1.5 and turns a range of 4
		/// to 10 into 6 to 15.
		/// </summary>
		public static Tuple<int, int> GetKickDamage(IMobile source, IItem boots, bool obfuscated = true) {
			if (source == null) { return new Tuple<int, int>(0, 0); }
			double damageMultiplier = 1;
			if (source.Buffs != null) {
				foreach (StatusEffect e in source.Buffs) {
					damageMultiplier += e.GetDamageMultiplier(null, DamageType.Physical, false, true, false);
				}
			}
			int baseMinDmg = MeleeAttack.GetMinDamage(source, obfuscated, false);
			int baseMaxDmg = MeleeAttack.GetMaxDamage(source, obfuscated, false);
			Tuple<int, int> dmg = GetKickDamage(source, boots, obfuscated, baseMinDmg, baseMaxDmg, ref damageMultiplier, DamageType.Physical, false);
			return new Tuple<int, int>(Calc.Round(dmg.Item1 * damageMultiplier), Calc.Round(dmg.Item2 * damageMultiplier));
		}

		public static Tuple<int, int> GetKickDamage(IMobile source, IItem boots, bool obfuscated, int baseMinDmg, int baseMaxDmg, ref double damageMultiplier, DamageType damageType, bool criticalHit) {
			//Gore grants bonus/malus when kicking based on the monster size.
			IEnumerable<Gore> gores;
			if (source.Buffs != null) {
				gores = from e in source.Buffs
						where e is Gore
						select (Gore)e;
				foreach (Gore g in gores) {
					// In the public overload, Gore buffs were already added in its buff loop, so
					// this subtraction cancels their share.
					damageMultiplier -= g.GetDamageMultiplier(null, damageType, criticalHit, true, false);
				}
			}

			Tuple<int, int> bonusDmg;
			if (source.IsPlayer) {
				// Temporarily unequip items in hands when kicking.
				List<Tuple<int, IEquippable>> unequip = new List<Tuple<int, IEquippable>>();
				for (int i = 0; i < Engine.Player.Equipment.Length; i++) {
					IItem it = Engine.Player.Equipment[i];
					if (!(it is IEquippable)) { continue; }
					IEquippable eq = (IEquippable)it;
					if (eq.IsUnarmed) { continue; }
					// An item found in more than one slot is unequipped only once.
					if (unequip.Count(t => t.Item2 == eq) > 0) { continue; }
					if (eq.EquipmentSlot == EquipmentSlot.EitherHand || eq.EquipmentSlot == EquipmentSlot.MainHand
						|| eq.EquipmentSlot == EquipmentSlot.TwoHanded || eq.EquipmentSlot == EquipmentSlot.OffHand) {
						Engine.Player.Equipment.Unequip(eq);
						unequip.Add(new Tuple<int, IEquippable>(i, eq));
					}
				}
				// These replace the passed-in base values, so the player's range reflects
				// equipment with hand items removed.
				baseMaxDmg = GetMaxDamage(source, obfuscated, criticalHit);
				baseMinDmg = GetMinDamage(source, obfuscated, baseMaxDmg, criticalHit);

				bonusDmg = Entities.Masteries.Effects.Kick.GetBonusDamage(source, boots as IEquippable);

				// Each item goes back to the slot index it was taken from.
				foreach (Tuple<int, IEquippable> u in unequip) {
					List<IItem> unequipped = Engine.Player.Equipment.EquipToSlot(u.Item2, u.Item1);
					if (unequipped.Count > 0) {
						string s = "Kick attack unequipped items when re-equipping " + u.Item2 + " to slot " + u.Item1 + ", the following items were removed:";
						for (int i = 0; i < unequipped.Count; i++) {
							s += (i == 0 ? " " : ", ") + unequipped[i].ToString();
						}
						// Re-equipping must not displace anything; if it does, the displaced items
						// are listed in the thrown exception.
						throw new Exception(s);
					}
				}
			} else {
				// For example, a 4 to 10 range becomes 3 to 7: 2.8 rounds to 3, and the min is
				// clamped between 1 and the new max.
				baseMaxDmg = Math.Max(1, Calc.Round(baseMaxDmg * 0.7));
				baseMinDmg = Calc.Clamp(Calc.Round(baseMinDmg * 0.7), 1, baseMaxDmg);
				bonusDmg = Entities.Masteries.Effects.Kick.GetBonusDamage(source, source.Hazard, ItemRarity.Rare);
			}
			int maxBonusDmg = GetMaxDamage(bonusDmg.Item2, criticalHit);
			// Bonus damage goes through the same crit-aware min and max helpers before being
			// added.
			baseMinDmg += GetMinDamage(bonusDmg.Item1, maxBonusDmg, criticalHit);
			baseMaxDmg += maxBonusDmg;

			// A new Gore ability instance is compared against the player's active abilities or the
			// monster's abilities.
			if ((source.IsPlayer ? Engine.Player.ActiveAbilities : source.Abilities).Contains(new Entities.Abilities.Gore(source))) {
				// This is a damage boost that doesn't apply to the OSB.
				damageMultiplier += Gore.GetMultiplierFromSize(source.Size);
			}

			return new Tuple<int, int>(baseMinDmg, baseMaxDmg);
		}

		protected override int CalculateDamage(int baseMinDmg, int baseMaxDmg, int baseDefense) {
			// Player boots matter only on the player path; damageMultiplier is updated in place
			// through ref.
			Tuple<int, int> dmg = GetKickDamage(Source, Engine.Player.Equipment.Boots, false, baseMinDmg, baseMaxDmg, ref damageMultiplier, DamageType, CriticalHit);
			return base.CalculateDamage(dmg.Item1, dmg.Item2, baseDefense);
		}
	}
}
