/*
 * Defines a status effect that attaches a 0.075 modifier to the target's Toughness when applied
 * and detaches one when removed. BuffDesc describes this as a 7.5% increase.
 */
using MidBoss.Entities.Attributes;
using System;

namespace MidBoss.Entities.StatusEffects
{
    public class EquipArmor : StatusEffect
    {
        private const string name = "Equip Armor (temp)";
        private const StatusStackType stacking = StatusStackType.None;

        public EquipArmor() : base(null, name, null, stacking, new TimeSpan(), true, false) { 
        }

        protected override void ApplyEffects()
        {
            base.ApplyEffects();
            // Toughness is dereferenced without a null check, so Target and its Toughness must
            // both exist when the effect is applied; RemoveEffects tolerates either being null.
            Target.Toughness.AddModifier(new EquipArmorMod());
        }

        protected override void RemoveEffects()
        {
            base.RemoveEffects();

            if (Target != null && Target.Toughness != null)
                Target.Toughness.RemoveModifier(new EquipArmorMod());
        }


        protected override string GetDesc()
        {
            return BuffDesc;
        }

        public static string BuffName
        {
            get { return name; }
        }

        public static string BuffDesc
        {
            get { return "Toughness increased by 7.5%."; }
        }
    }

    public class EquipArmorMod : AttributeMod
    {
        public EquipArmorMod()
            : base(ModifierType.Base, EquipMelee.BuffName, 0.075){
        }
    }
}
