/*
 * Ranged attack that throws an item, which a delegate supplies. The item decides the hit sounds,
 * trail sparks, masteries, attack procs and damage. While the player resolves a throw, the normal
 * active masteries are replaced by a list built from worn gear outside the hand slots plus the
 * thrown item. To get the player's damage, the code takes off hand-slot gear, equips the thrown
 * item if it belongs in a hand, reads melee damage, and then puts the original gear back. Other
 * sources take 70% of their base. Non-hand items are then scaled by weight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Random;
using MidBoss.Entities;
using MidBoss.Entities.Masteries;
using MidBoss.Entities.StatusEffects;
using MidBoss.GUI;
using MidBoss.Graphics;
using MidBoss.Items;

namespace MidBoss.Combat
{
    public class ThrowAttack : MeleeAttack
    {
        /// <summary>
        /// The delegate is called each time the item is needed. Start uses its result without a
        /// null check; CreateWeaponTrailEmitter and the mastery list accept null.
        /// </summary>
        public  Func<IItem> Item { get; set; }

        public ThrowAttack(IMobile source, IAttackable target, Func<IItem> item) : base(source, target, -0.2, true, true)
        {
            Item = item;
            Animation = new InstantAttackAnimation(this);
            AoEAnimated = true;
            AlwaysPlayHitSounds = true;
            IsRanged = true;
        }

        public override void Start()
        {
            // The verb and hit sounds must be set before base.Start so that they are ready when
            // the attack begins.
            Verb = $"threw {Item().DisplayName} at";
            // A trail emitter is built only to read its spark type. Spark types other than Blunt
            // and Bladed leave the custom hit and critical sounds unchanged.
            switch (CreateWeaponTrailEmitter().HitSparkType)
            {
                case HitSparkType.Blunt:
                    CustomHitAsset = DefaultHitSound;
                    CustomCritAsset = DefaultCriticalSound;
                    break;
                case HitSparkType.Bladed:
                    CustomHitAsset = DefaultBladedHitSound;
                    CustomCritAsset = DefaultBladedCriticalSound;
                    break;
            }
            
            base.Start();
        }

        public override bool Resolve()
        {
            if (Source.IsPlayer)
            {
                // ToList runs the iterator at once, so the overrides come from the equipment and
                // thrown item as they are at this moment. The override covers only base.Resolve
                // and is cleared straight after it.
                Engine.PlayerActiveMasteryOverride = ActiveMasteryOverride().ToList();
            }

            var result = base.Resolve();

            if (Source.IsPlayer)
            {
                Engine.PlayerActiveMasteryOverride = null;
            }
            
            return result;
        }

        /// <summary>
        /// Yields each player mastery once for every collected item that passes its check, so one
        /// mastery can appear several times. It then yields the masteries that each collected
        /// equippable carries itself.
        /// </summary>
        private IEnumerable<ItemMastery> ActiveMasteryOverride()
        {
            var items = new List<IItem>();

            // Distinct turns an item that fills several slots into one entry. Hand-slot gear is
            // left out because the thrown item takes the place of the wielded weapon.
            foreach (var i in Engine.Player.Equipment.Distinct().SafeEnumerate())
            {
                var equipment = i as IEquippable;

                if (equipment != null && 
                    equipment.EquipmentSlot != EquipmentSlot.EitherHand &&
                    equipment.EquipmentSlot != EquipmentSlot.MainHand &&
                    equipment.EquipmentSlot != EquipmentSlot.TwoHanded &&
                    equipment.EquipmentSlot != EquipmentSlot.OffHand
                    )
                {
                    items.Add(equipment);
                }
            }
            
            // The thrown item is added even when it is null. Both loops below skip null items: one
            // through the null check and the other through the type test.
            items.Add(Item());

            foreach (var mastery in Engine.Player.Masteries)
            {
                foreach (var item in items)
                {
                    if (item != null && mastery.CheckMastery(item))
                    {
                        yield return mastery;
                    }
                }
            }

            foreach (var item in items)
            {
                if (item is IEquippable eq)
                {
                    foreach (var mastery in eq.Masteries)
                    {
                        yield return mastery;
                    }
                }
            }
        }

        /// <summary>
        /// Yields the proc info for each attack-proc bonus on the thrown equippable whose proc name
        /// is in the Procs table. Unknown names and non-equippable items yield nothing.
        /// </summary>
        protected override IEnumerable<EquipmentAttackProcBonus.ProcInfo> CustomAttackProcs()
        {
            var item = Item() as IEquippable;

            if (item != null)
            {
                foreach (var bonus in item.Bonuses)
                {
                    if (bonus is EquipmentAttackProcBonus eapb && EquipmentAttackProcBonus.Procs.TryGetValue(eapb.ProcName, out var procInfo))
                    {
                        yield return procInfo;
                    }
                }
            }
        }

        /// <summary>
        /// Always returns a new stab emitter, and takes only the spark type from elsewhere. For an
        /// Equippable with its own emitter, that emitter's spark type is used. Any other item gets
        /// Blunt. With no item, the source's own emitter is used, or a default stab emitter if it
        /// has none.
        /// </summary>
        public override IWeaponEmitter CreateWeaponTrailEmitter()
        {
            var item = Item();
            
            if (item != null)
            {
                // This tests for the concrete Equippable class, so other IEquippable items fall
                // back to Blunt sparks.
                var eq = item as Equippable;
                IWeaponEmitter emitter = null;
            
                if (eq != null)
                {
                    emitter = eq.CreateWeaponTrailEmitter(Source, Target);
                }

                if (eq == null || emitter == null)
                {
                    return new StabWeaponEmitter(Source, Target)
                    {
                        HitSparkType = HitSparkType.Blunt,
                    };
                }
                
                return new StabWeaponEmitter(Source, Target)
                {
                    HitSparkType = emitter.HitSparkType,
                };
            }
            else
            {
                var emitter = Source.CreateWeaponTrailEmitter(Source, Target) ?? new StabWeaponEmitter(Source, Target);

                return new StabWeaponEmitter(Source, Target)
                {
                    HitSparkType = emitter.HitSparkType,
                };
            }
        }

        /// <summary>
        /// Returns the min and max throw damage with buffs applied. It adds each buff's physical
        /// damage multiplier to 1, runs the full calculation, and scales both ends. Example: buffs
        /// of 0.2 and 0.1 give 1.3, so a range of 4–10 becomes 5–13. A null source gives (0, 0).
        /// </summary>
        public static Tuple<int, int> GetThrowDamage(IMobile source, IItem thrown, bool obfuscated)
        {
            if (source == null)
            {
                return new Tuple<int, int>(0, 0);
            }

            var damageMultiplier = 1d;

            if (source.Buffs != null)
            {
                foreach (var buff in source.Buffs)
                {
                    damageMultiplier += buff.GetDamageMultiplier(null, DamageType.Physical, false);
                }
            }
            
            var baseMinDmg = MeleeAttack.GetMinDamage(source, obfuscated);
            var baseMaxDmg = MeleeAttack.GetMaxDamage(source, obfuscated);
            var result = GetThrowDamage(source, thrown, obfuscated, baseMinDmg, baseMaxDmg, ref damageMultiplier, DamageType.Physical, false);

            return new Tuple<int, int>(Calc.Round(result.Item1 * damageMultiplier), Calc.Round(result.Item2 * damageMultiplier));
        }

        /// <summary>
        /// For the player, the base values passed in are ignored and replaced by melee damage read
        /// with the thrown item in hand; for other sources they are cut to 70%. The result is then
        /// scaled by weight and clamped so that max is at least 1 and min lies between 1 and max.
        /// </summary>
        public static Tuple<int, int> GetThrowDamage(IMobile source, IItem thrown, bool obfuscated, int baseMinDmg, int baseMaxDmg, ref double damageMultiplier, DamageType damageType, bool criticalHit)
        {
            if (source.IsPlayer)
            {
                // Each entry keeps the slot index and the item, so the gear can go back into the
                // exact slot it came from.
                var unequippedItems = new List<Tuple<int, IEquippable>>();
                IEquippable thrownEq = null;

                for (var i = 0; i < Engine.Player.Equipment.Length; i++)
                {
                    var thrownItem = Engine.Player.Equipment[i];
                    var eq = thrownItem as IEquippable;
                    
                    if (eq != null)
                    {
                        // An item that appears in several slots is taken off and recorded only
                        // once, under the first slot index where it was found.
                        if (unequippedItems.Where(t => t.Item2 == eq).Count() == 0)
                        {
                            if (eq.EquipmentSlot == EquipmentSlot.EitherHand ||
                                eq.EquipmentSlot == EquipmentSlot.MainHand ||
                                eq.EquipmentSlot == EquipmentSlot.TwoHanded ||
                                eq.EquipmentSlot == EquipmentSlot.OffHand)
                            {
                                // With the hands emptied, the damage read below comes from the
                                // thrown item or from bare hands, not from the wielded weapon.
                                Engine.Player.Equipment.Unequip(eq);

                                unequippedItems.Add(new Tuple<int, IEquippable>(i, eq));
                            }
                        }
                    }
                }
                
                if (thrown is IEquippable)
                {
                    var thrownEquippable = thrown as IEquippable;

                    if (thrownEquippable.EquipmentSlot == EquipmentSlot.EitherHand ||
                        thrownEquippable.EquipmentSlot == EquipmentSlot.MainHand ||
                        thrownEquippable.EquipmentSlot == EquipmentSlot.TwoHanded ||
                        thrownEquippable.EquipmentSlot == EquipmentSlot.OffHand)
                    {
                        // Only hand-slot items are equipped for the reading. For any other thrown
                        // item, thrownEq stays null and the bare-hand damage is scaled by weight
                        // later.
                        Engine.Player.Equipment.Equip(thrownEquippable, out List<IItem> lostEquipment, out string logMsg);

                        thrownEq = thrownEquippable;
                    }
                }
                
                // Max is read first because the min calculation takes it as an input.
                baseMaxDmg = MeleeAttack.GetMaxDamage(source, obfuscated, criticalHit);
                baseMinDmg = MeleeAttack.GetMinDamage(source, obfuscated, baseMaxDmg, criticalHit);

                // The thrown item comes off before the original gear is restored, which frees the
                // hand slots for it.
                Engine.Player.Equipment.Unequip(thrownEq);
                
                foreach (var t in unequippedItems)
                {
                    List<IItem> lostEquipment;
                    string log;
                    
                    // If restoring any original item pushes other items out, the original layout
                    // could not be rebuilt, and an exception is thrown that lists what was
                    // removed.
                    if ((lostEquipment = Engine.Player.Equipment.EquipToSlot(t.Item2, t.Item1)).Count > 0) // There already was an item equipped somewhere else
                    {
                        log = $"Throw attack unequipped items when re-equipping {t.Item2} to slot {t.Item1}, " +
                              $"the following items were removed:";

                        for (var j = 0; j < lostEquipment.Count; j++)
                        {
                            log += $"{(j == 0 ? " " : ", ")}{lostEquipment[j]}";
                        }
                        
                        throw new Exception(log);
                    }
                }
            }
            else
            {
                // Example: a base of 6–12 becomes max Round(8.4) = 8 and min Clamp(Round(4.2), 1,
                // 8) = 4.
                baseMaxDmg = Math.Max(1, Calc.Round(baseMaxDmg * 0.7));
                baseMinDmg = Calc.Clamp(Calc.Round(baseMinDmg * 0.7), 1, baseMaxDmg);
            }
            
            // ScaleThrowDamage leaves hand-slot items unchanged for every kind of source.
            ScaleThrowDamage(source, thrown, ref baseMinDmg, ref baseMaxDmg);
            
            // These clamps turn the 0–0 of a weightless item into 1–1, so a hit always deals at
            // least 1 before defense is applied.
            var minDamage = Calc.Clamp(baseMinDmg, 1, Calc.Max(1, baseMaxDmg));
            var maxDamage = Calc.Max(1, baseMaxDmg);

            return new Tuple<int, int>(minDamage, maxDamage);
        }

        protected override int CalculateDamage(int baseMinDmg, int baseMaxDmg, int baseDefense)
        {
            // The attack's damage type and critical flag are passed along, so the player's melee
            // reading matches this particular hit.
            var result = GetThrowDamage(Source, Item(), false, baseMinDmg, baseMaxDmg, ref damageMultiplier, DamageType, CriticalHit);

            return base.CalculateDamage(result.Item1, result.Item2, baseDefense);
        }

        /// <summary>
        /// Lets subclasses such as PotionAttack and IconAttack skip the thrown-damage path and use
        /// the plain melee calculation.
        /// </summary>
        protected int BaseCalculateDamage(int baseMinDmg, int baseMaxDmg, int baseDefense)
        {
            return base.CalculateDamage(baseMinDmg, baseMaxDmg, baseDefense);
        }

        /// <summary>
        /// Hand-slot items return unchanged. Other items scale by weight: extremely light 33% and
        /// light 67%, rounded up; medium unchanged; heavy 110% and extremely heavy 120%, rounded up
        /// and plus a flat bonus. None, or any weight not listed, sets both ends to 0.
        /// </summary>
        public static void ScaleThrowDamage(IMobile source, IItem item, ref int minDamage, ref int maxDamage)
        {
            if (item is IEquippable eq && (eq.EquipmentSlot == EquipmentSlot.EitherHand ||
                                           eq.EquipmentSlot == EquipmentSlot.MainHand ||
                                           eq.EquipmentSlot == EquipmentSlot.TwoHanded ||
                                           eq.EquipmentSlot == EquipmentSlot.OffHand))
            {
                return;
            }
            
            switch (item.Weight)
            {
                case ItemWeight.None:
                default:
                    minDamage = 0;
                    maxDamage = 0;
                    break;
                case ItemWeight.ExtremelyLight:
                    // Example: an extremely light item with a max of 10 gets Ceiling(3.3) = 4.
                    minDamage = Calc.Ceiling(minDamage * 0.33);
                    maxDamage = Calc.Ceiling(maxDamage * 0.33);
                    break;
                case ItemWeight.Light:
                    minDamage = Calc.Ceiling(minDamage * 0.67);
                    maxDamage = Calc.Ceiling(maxDamage * 0.67);
                    break;
                case ItemWeight.Medium:
                    break;
                case ItemWeight.Heavy:
                    // The flat bonus for max is twice the one for min, so heavier items also widen
                    // the damage range.
                    minDamage = Calc.Ceiling(minDamage * 1.1) + 1;
                    maxDamage = Calc.Ceiling(maxDamage * 1.1) + 2;
                    break;
                case ItemWeight.ExtremelyHeavy:
                    minDamage = Calc.Ceiling(minDamage * 1.2) + 2;
                    maxDamage = Calc.Ceiling(maxDamage * 1.2) + 4;
                    break;
            }
        }
    }
}
