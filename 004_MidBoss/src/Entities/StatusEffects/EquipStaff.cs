/*
 * Defines a status effect that applies two modifiers at once, 0.1 to the target's Power and -0.05
 * to its Strength, and removes both when the effect ends. Each attribute is checked separately on
 * removal, so a null Strength does not stop the Power modifier from being removed.
 */
using MidBoss.Entities.Attributes;
using System;

namespace MidBoss.Entities.StatusEffects
{
    public class EquipStaff : StatusEffect
    {
        private const string name = "Equip Staff (temp)";
        private const StatusStackType stacking = StatusStackType.None;

        public EquipStaff() : base(null, name, null, stacking, new TimeSpan(), true, false) { 
        }

        protected override void ApplyEffects()
        {
            base.ApplyEffects();
            // Both attributes are dereferenced without null checks, so Target, Strength and Power
            // must all be set before the effect is applied.
            Target.Strength.AddModifier(new EquipStaffStrengthMod());
            Target.Power.AddModifier(new EquipStaffPowerMod());
        }

        protected override void RemoveEffects()
        {
            base.RemoveEffects();

            if (Target != null && Target.Strength != null)
                Target.Strength.RemoveModifier(new EquipStaffStrengthMod());

            if (Target != null && Target.Power != null)
                Target.Power.RemoveModifier(new EquipStaffPowerMod());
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
            get { return "Power increased by 10%, Strength decreased by 5%."; }
        }
    }

    public class EquipStaffStrengthMod : AttributeMod
    {
        /// <summary>
        /// The negative value is what BuffDesc reports as a 5% decrease.
        /// </summary>
        public EquipStaffStrengthMod()
            : base(ModifierType.Base, EquipMelee.BuffName, -0.05){
        }
    }

    public class EquipStaffPowerMod : AttributeMod
    {
        public EquipStaffPowerMod()
            : base(ModifierType.Base, EquipStaff.BuffName, 0.1){
        }
    }
}
