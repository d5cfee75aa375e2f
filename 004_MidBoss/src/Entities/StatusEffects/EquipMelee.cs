/*
 * Defines a status effect that attaches a 0.075 modifier to the target's Strength when applied and
 * detaches one when removed. BuffDesc presents this as a 7.5% increase, and BuffName supplies the
 * modifier's source name.
 */
using MidBoss.Entities.Attributes;
using System;

namespace MidBoss.Entities.StatusEffects
{
    public class EquipMelee : StatusEffect
    {
        private const string name = "Equip Melee (temp)";
        private const StatusStackType stacking = StatusStackType.None;

        public EquipMelee()  : base(null, name, null, stacking, new TimeSpan(), true, false) { 
        }

        protected override void ApplyEffects()
        {
            base.ApplyEffects();
            // There is no null check here, so Target and Target.Strength must be set before
            // applying, whereas RemoveEffects skips the removal when either is null.
            Target.Strength.AddModifier(new EquipMeleeMod());
        }

        protected override void RemoveEffects()
        {
            base.RemoveEffects();

            if (Target != null && Target.Strength != null)
                Target.Strength.RemoveModifier(new EquipMeleeMod());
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
            get { return "Strength increased by 7.5%."; }
        }
    }

    public class EquipMeleeMod : AttributeMod
    {
        public EquipMeleeMod()
            : base(ModifierType.Base, EquipMelee.BuffName, 0.075){
        }
    }
}
