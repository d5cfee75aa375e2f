/*
 * Defines a status effect that adds a modifier of value 1 to every core attribute of its target
 * when applied, and removes one from each when removed. It also defines that modifier type, which
 * uses the effect's name from BuffName as its source name.
 */
using MidBoss.Entities.Attributes;
using System;

namespace MidBoss.Entities.StatusEffects
{
    public class EquipAccessory : StatusEffect
    {
        private const string name = "Equip Accessory (temp)";
        private const StatusStackType stacking = StatusStackType.None;

        public EquipAccessory() : base(null, name, null, stacking, new TimeSpan(), true, false) {
        }

        protected override void ApplyEffects()
        {
            base.ApplyEffects();

            // Target is not null-checked here, unlike in RemoveEffects, so it must be set before
            // the effect is applied.
            foreach (CoreAttribute ca in Target.CoreAttributes) {
                ca.AddModifier(new EquipAccessoryMod());
            }
        }

        protected override void RemoveEffects()
        {
            base.RemoveEffects();

            if (Target != null) {
                foreach (CoreAttribute ca in Target.CoreAttributes) {
                    if(ca != null)
                        ca.RemoveModifier(new EquipAccessoryMod());
                }
            }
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
            get { return "Adds +1 to all core attributes."; }
        }
    }

    public class EquipAccessoryMod : AttributeMod
    {
        public EquipAccessoryMod()
            : base(ModifierType.Base, EquipAccessory.BuffName, 1){
        }
    }
}
