/*
 * A single-target melee attack. It rolls to hit from accuracy against evasion, and a critical hit
 * always lands. Damage comes from the source's melee range plus any staff or wand bonus, reduced
 * by a share of the target's toughness. Subclasses tune it through constructor arguments, the
 * overridable damage step and the weapon trail. Sounds default by hit-spark type once the trail
 * exists, so the OnStart handler must run first. The static helpers let callers compute the same
 * ranges without an attack instance.
 */
using System;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.IO;
using MidBoss.Entities;
using MidBoss.Entities.Masteries;
using MidBoss.Graphics;
using MidBoss.Items;
using LogType = Galsavel.Framework.IO.LogType;

namespace MidBoss.Combat
{
    public class MeleeAttack : BaseAttack
    {
        /// <summary>
        /// A null pre-sound means plain melee attacks play nothing before swinging.
        /// </summary>
        public static readonly string DefaultPreSound = null;
        public static readonly string DefaultHitSound = "sound_hit";
        public static readonly string DefaultBladedHitSound = "sound_bladedhit";
        public static readonly string DefaultMissSound = "sound_miss";
        public static readonly string DefaultCriticalSound = "sound_critical";
        public static readonly string DefaultBladedCriticalSound = "sound_bladedcritical";

        private string customPreAsset;
        private string customHitAsset;
        private string customMissAsset;
        private string customCritAsset;

        public MeleeAttack(IMobile source, IAttackable target, double accuracyBonus = 0, bool inflictDamage = true,
            bool canCrit = true, string hitSoundAsset = null, string missSoundAsset = null, string critSoundAsset = null,
            int critBonus = 0, string preSoundAsset = null)
            : base(source, target)
        {
            AccuracyBonus = accuracyBonus;
            CritBonus = critBonus;
            InflictDamage = inflictDamage;
            CanCrit = canCrit;

            customHitAsset = hitSoundAsset;
            customMissAsset = missSoundAsset;
            customCritAsset = critSoundAsset;
            customPreAsset = preSoundAsset;

            // Only with other animations enabled does the attack get a MeleeAnimation and a
            // deferred trail. Otherwise no trail is ever created, and the sounds use the
            // non-bladed defaults.
            if (Engine.OtherAnimations)
            {
                Animation = new MeleeAnimation(this);
                OnStart += MeleeAttack_OnStart;
            }
        }

        protected override string PreSoundAsset
        {
            get { return customPreAsset.IsNullOrEmpty() ? DefaultPreSound : customPreAsset; }
        }

        protected override string HitSoundAsset
        {
            // A custom asset always wins. Otherwise the bladed hit sound is used only when the
            // animation is an AttackAnimation whose trail uses Bladed sparks. Before start the
            // trail is null, so this gives the plain hit sound.
            get
            {
                return customHitAsset.IsNullOrEmpty()
                    ? Animation != null && Animation is AttackAnimation &&
                      ((AttackAnimation) Animation).WeaponTrail != null
                        ? ((AttackAnimation) Animation).WeaponTrail.HitSparkType ==
                          HitSparkType.Bladed
                            ? DefaultBladedHitSound
                            : DefaultHitSound
                        : DefaultHitSound
                    : customHitAsset;
            }
        }

        protected override string MissSoundAsset
        {
            get { return customMissAsset.IsNullOrEmpty() ? DefaultMissSound : customMissAsset; }
        }

        protected override string CriticalSoundAsset
        {
            // Same choice as the hit sound, but between the bladed and plain critical sounds.
            get
            {
                return customCritAsset.IsNullOrEmpty()
                    ? Animation != null && Animation is AttackAnimation &&
                      ((AttackAnimation) Animation).WeaponTrail != null
                        ? ((AttackAnimation) Animation).WeaponTrail.HitSparkType ==
                          HitSparkType.Bladed
                            ? DefaultBladedCriticalSound
                            : DefaultCriticalSound
                        : DefaultCriticalSound
                    : customCritAsset;
            }
        }

        protected override DamageType DamageType
        {
            get { return DamageType.Physical; }
        }

        /// <summary>
        /// The trail is built lazily at start, and only if none was assigned. This lets Target be
        /// final and keeps an already assigned trail.
        /// </summary>
        private void MeleeAttack_OnStart(GameAction action)
        {
            if (Animation != null && Animation is AttackAnimation && ((AttackAnimation) Animation).WeaponTrail == null)
                ((AttackAnimation) Animation).WeaponTrail = CreateWeaponTrailEmitter();
        }

        public virtual IWeaponEmitter CreateWeaponTrailEmitter()
        {
            // The check is on Source.IsPlayer, but the weapons are read from Engine.Player. The
            // main hand is used, or the off hand when the main hand is empty.
            if (Source.IsPlayer && Engine.Player.Equipment != null)
            {
                IItem mainArm = Engine.Player.Equipment.MainHand ?? Engine.Player.Equipment.OffHand;

                IWeaponEmitter emit = mainArm is Equippable
                    ? ((Equippable) mainArm).CreateWeaponTrailEmitter(Source, Target)
                    : null;

                // A missing, non-Equippable or trail-less weapon falls back to a blunt stab.
                if (!(mainArm is Equippable) || emit == null)
                {
                    return new StabWeaponEmitter(Source, Target)
                    {
                        HitSparkType = HitSparkType.Blunt
                    };
                }
                return emit;
            }
            else
            {
                // Non-player sources supply their own trail, or get a default stab.
                return Source.CreateWeaponTrailEmitter(Source, Target)
                       ?? new StabWeaponEmitter(Source, Target);
            }
        }


        protected override bool CheckToHit()
        {
            // The crit roll comes first, so a critical hit skips the accuracy roll entirely.
            if (CheckCrit())
                return true; // Critical hits are a free-pass.

            double chance = CalculateHitChance(Source, Target, AccuracyBonus);

            // NextDouble lies in [0, 1), so a chance of 1 or more always hits.
            return (Source.Random.NextDouble() <= chance);
        }

        public static double CalculateHitChance(IMobile source, IAttackable target, double accuracyBonus)
        {
            // Percent stats become fractions and are floored at 5%. For example, accuracy 80,
            // evasion 30 and bonus -0.25 give 0.25; accuracy 40 against evasion 60 gives -0.2,
            // raised to 0.05.
            return Math.Max((source.Accuracy / 100d) - (target.Evasion / 100d) + accuracyBonus, 0.05);
        }

        protected override int CalculateDamage()
        {
            // Max is computed first because the minimum is capped by it.
            int baseMax = GetMaxDamage();
            int baseMin = GetMinDamage(baseMax);
            // A crit leaves 40% of toughness as defense, a normal hit 70%. With toughness 10 that
            // is 4 or 7.
            int baseDefense = CriticalHit
                ? Calc.Round(Target.Toughness * 0.4)
                : Calc.Round(Target.Toughness * 0.7);

            // Piercing halves the defense with integer division, so 7 becomes 3 and 4 becomes 2.
            if (Piercing)
                baseDefense /= 2;
                //Only manipulate with defense. Damage Multipliers stack easily.

            return CalculateDamage(baseMin, baseMax, baseDefense);
        }

        protected override int GetMaxDamage()
        {
            return GetMaxDamage(Source, false, CriticalHit);
        }

        protected override int GetMinDamage(int maxDmg)
        {
            return GetMinDamage(Source, false, maxDmg, CriticalHit);
        }

        /// <summary>
        /// Subclasses override this to scale the range before the shared formula runs. Gear
        /// reduction is always taken for physical damage.
        /// </summary>
        protected virtual int CalculateDamage(int baseMinDmg, int baseMaxDmg, int baseDefense)
        {
            return BaseAttack.CalculateDamage(Source.Random, baseMinDmg, baseMaxDmg, damageMultiplier,
                GetGearDamageReduction(Target, Combat.DamageType.Physical), baseDefense);
        }

        public static int GetMinDamage(IMobile mobile, bool obfuscated, bool crit = false)
        {
            return GetMinDamage(mobile, obfuscated, GetMaxDamage(mobile, obfuscated, crit), crit);
        }

        /// <summary>
        /// Monsters get no minimum bonus and a maximum of Calc.Ceiling(Hazard / 6), because they
        /// have no masteries or gear to read. Players get 30% of the matching min or max melee
        /// bonuses on a staff or wand they have mastery for, rounded up and never below 0. For
        /// example, bonuses of 5 and 3 give ceil(2.4) = 3.
        /// </summary>
        public static int GetStaffBonusDamage(IMobile mobile, bool obfuscated, bool isMinimum)
        {
            if (!mobile.IsPlayer)
            {
                //Determines how many levels it would take for a monster to get enough staff bonus damage, since they don't have masteries or proper equipment to calculate.
                return isMinimum ? 0 : Calc.Ceiling(mobile.Hazard / 6);
            }

            var staffMastery = new StaffMastery();
            var wandMastery = new WandMastery();

            // Mastery ownership is tested by equality against fresh instances.
            bool staffMasteryValid = mobile.Masteries.Where(mastery => mastery == staffMastery).Take(1).Count() > 0;
            bool wandMasteryValid = mobile.Masteries.Where(mastery => mastery == wandMastery).Take(1).Count() > 0;

            // Returns 0 when the player or the equipment is missing. This happens after the
            // mastery lookup.
            if (Engine.Player == null || Engine.Player.Equipment == null)
            {
                return 0;
            }
            try
            {
                int staffBonus = 0;
                AttributeType attribType =
                    (isMinimum ? AttributeType.MinMeleeDamage : AttributeType.MaxMeleeDamage);
                var item = Engine.Player.Equipment.MainHand as IEquippable;
                if (item != null &&
                    (staffMasteryValid && staffMastery.CheckMastery(item) ||
                     wandMasteryValid && wandMastery.CheckMastery((item))))
                {
                    foreach (IEquipmentBonus bonus in item.Bonuses)
                    {
                        var attribBonus = bonus as EquipmentAttributeBonus;
                        if (attribBonus != null && attribBonus.IsTarget(attribType) &&
                            (!obfuscated || !attribBonus.Unidentified))
                        {
                            staffBonus += attribBonus.Modifier.BaseValue;
                        }
                    }
                }
                var item2 = Engine.Player.Equipment.OffHand as IEquippable;
                // An item held in both slots is counted only once.
                if (item2 != null && item2 != item && (staffMasteryValid && staffMastery.CheckMastery(item2) ||
                                                       wandMasteryValid && wandMastery.CheckMastery((item2))))
                {
                    foreach (IEquipmentBonus bonus in item2.Bonuses)
                    {
                        var attribBonus = bonus as EquipmentAttributeBonus;
                        if (attribBonus != null && attribBonus.IsTarget(attribType) &&
                            (!obfuscated || !attribBonus.Unidentified))
                        {
                            staffBonus += attribBonus.Modifier.BaseValue;
                        }
                    }
                }

                return Math.Max(Calc.Ceiling(staffBonus*0.3), 0);
            }
            catch (Exception e)
            {
                Log.WriteLine(LogType.Error, "Error occurred while calculating staff mastery bonus damage.");
                Log.WriteException(LogType.Error, e);
                return 0;
            }
        }

        public static int GetMinDamage(IMobile mobile, bool obfuscated, int maxDmg, bool crit)
        {
            // The stat plus the staff minimum bonus, capped at the maximum. On a crit the minimum
            // moves halfway toward the maximum, using integer division. For example, min 4 and max
            // 10 give 4 + 3 = 7. If min 12 exceeds max 10, both cases give 10.
            int adjMinDmg = mobile.MinMeleeDamage.CalculateValue(obfuscated) + GetStaffBonusDamage(mobile, obfuscated, true);
            if (!crit)
                return Math.Min(adjMinDmg, maxDmg);

            return Math.Min(adjMinDmg + Math.Max(0, maxDmg - adjMinDmg)/2, maxDmg);
        }

        /// <summary>
        /// The same formula for callers that already have the raw numbers.
        /// </summary>
        public static int GetMinDamage(int minMeleeDamage, int maxDmg, bool crit)
        {
            if (!crit)
                return Math.Min(minMeleeDamage, maxDmg);
            return Math.Min(minMeleeDamage + Math.Max(0, maxDmg - minMeleeDamage)/2, maxDmg);
        }

        /// <summary>
        /// Crit does not change the maximum. A crit only raises the minimum and lowers defense.
        /// </summary>
        public static int GetMaxDamage(IMobile mobile, bool obfuscated, bool crit = false)
        {
            int adjMaxDmg = mobile.MaxMeleeDamage.CalculateValue(obfuscated) + GetStaffBonusDamage(mobile, obfuscated, false);

            return adjMaxDmg;
        }

        public static int GetMaxDamage(int maxMeleeDamage, bool crit)
        {
            return maxMeleeDamage;
        }

        /// <summary>
        /// Setting a custom asset to null or empty restores the default choice. This also applies
        /// to the three properties below.
        /// </summary>
        public string CustomHitAsset
        {
            get { return this.customHitAsset; }
            set { this.customHitAsset = value; }
        }

        public string CustomMissAsset
        {
            get { return this.customMissAsset; }
            set { this.customMissAsset = value; }
        }

        public string CustomPreAsset
        {
            get { return this.customPreAsset; }
            set { this.customPreAsset = value; }
        }

        public string CustomCritAsset
        {
            get { return this.customCritAsset; }
            set { this.customCritAsset = value; }
        }
    }
}
