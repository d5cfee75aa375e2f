/*
 * Passive ability that keeps the Retaliation status effect on its holder for as long as it is
 * equipped, adding it in Equip and removing it in Unequip, each after the base call.
 */
using System.Collections.Generic;

using MidBoss.Combat;
using MidBoss.Attributes;
using MidBoss.Entities.Masteries;
using MidBoss.Entities.StatusEffects;

namespace MidBoss.Entities.Abilities
{
    [Ability(ItemSuffix = "Retaliation")]
    public class Retaliation : Ability
    {
        public Retaliation(IMobile owner)
            : base(owner, "Retaliation", null, false, true, false, 0, 0, 0, false, false, true, false, true, true, 0)
        {
        }

        public override void Equip(IMobile mobile)
        {
            base.Equip(mobile);

            mobile.Buffs.Add(new StatusEffects.Retaliation());
        }

        public override void Unequip(IMobile mobile)
        {
            base.Unequip(mobile);

            mobile.Buffs.Remove(new StatusEffects.Retaliation());
        }

        protected override string GetDesc()
        {
            // The description is read from the buff, so the tooltip and the effect share one text.
            return StatusEffects.Retaliation.BuffDesc;
        }
    }
}
