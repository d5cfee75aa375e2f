/*
 * Passive ability that grants evasion buffs according to what each hand holds. Whenever equipped
 * items change, it clears the Parry and EnhancedBlock buffs and re-adds one per hand: Parry for
 * swords, axes and daggers, and EnhancedBlock for shields. Unequip clears both, and changes to the
 * ability set are ignored.
 */
using System;
using System.Collections.Generic;

using TextureFontLib;

using MidBoss.Combat;
using MidBoss.Attributes;
using MidBoss.Entities.Masteries;
using MidBoss.Entities.StatusEffects;
using MidBoss.Items.Equipment;
using MidBoss.Graphics;
using MidBoss.PC;

namespace MidBoss.Entities.Abilities
{
    [Ability(ItemPrefix = "Swordmaster's")]
    public class Swordplay : Ability
    {
        public Swordplay(IMobile owner)
            : base(owner, "Swordplay", null, true, true, false, 0, 0, 0, false, false, true, false, true, true, 0)
        {
        }

        public override void Unequip(IMobile mobile)
        {
            base.Unequip(mobile);

            // Both buffs are cleared on unequip, since OnEquippedItemsChanged may have added
            // either one.
            mobile.Buffs.Remove(new Parry());
            mobile.Buffs.Remove(new EnhancedBlock());
        }

        /// <summary>
        /// Empty override: the buffs depend on items only, so a change in equipped abilities leaves
        /// them as they are.
        /// </summary>
        public override void OnEquippedAbilitiesChanged(IEnumerable<Ability> abilities, IMobile mobile)
        {
        }

        public override void OnEquippedItemsChanged(Equipment equipment, IMobile mobile)
        {
            Type type1 = (equipment.MainHand != null ? equipment.MainHand.GetType() : null);
            // The off hand counts only if it holds a different object than the main hand, so one
            // item filling both slots is checked once.
            Type type2 = (equipment.OffHand != null && equipment.MainHand != equipment.OffHand ? equipment.OffHand.GetType() : null);

            // Clearing before re-adding keeps the buffs in step with the current gear, so a
            // swapped-out weapon or shield leaves no buff behind.
            mobile.Buffs.Remove(new Parry());
            mobile.Buffs.Remove(new EnhancedBlock());

            if (type1 != null)
            {
                // IsAssignableFrom also matches subclasses, so any item deriving from these bases
                // counts. Weapons are tested before shields, so each hand gives at most one buff.
                if (typeof(BaseSword).IsAssignableFrom(type1) || typeof(BaseTwoHandedSword).IsAssignableFrom(type1) ||
                    typeof(BaseAxe).IsAssignableFrom(type1)   || typeof(BaseTwoHandedAxe).IsAssignableFrom(type1) ||
                    typeof(BaseDagger).IsAssignableFrom(type1))
                {
                    mobile.Buffs.Add(new Parry());
                }
                else if (typeof(BaseShield).IsAssignableFrom(type1))
                {
                    mobile.Buffs.Add(new EnhancedBlock());
                }
            }

            // For example, a sword in the main hand and a shield in the off hand add Parry and
            // then EnhancedBlock. One two-handed item in both slots adds a single Parry.
            if (type2 != null)
            {
                if (typeof(BaseSword).IsAssignableFrom(type2) || typeof(BaseTwoHandedSword).IsAssignableFrom(type2) ||
                    typeof(BaseAxe).IsAssignableFrom(type2) || typeof(BaseTwoHandedAxe).IsAssignableFrom(type2) ||
                    typeof(BaseDagger).IsAssignableFrom(type2))
                {
                    mobile.Buffs.Add(new Parry());
                }
                else if (typeof(BaseShield).IsAssignableFrom(type2))
                {
                    mobile.Buffs.Add(new EnhancedBlock());
                }
            }
        }

        protected override string GetDesc()
        {
            // The evasion numbers exist only in this text; the actual amounts come from Parry and
            // EnhancedBlock.
            return "+3 Evasion for each " + (string)ControlCode.FromColor(Engine.Colors.PhysicalDamage) + "physical" + (string)ControlCode.FromColor(null) + " weapon, +5 Evasion for each shield equipped.";
        }
    }
}
