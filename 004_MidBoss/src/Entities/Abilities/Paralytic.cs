/*
 * Passive ability that only toggles the Paralytic status effect on its holder: it is added on
 * Equip and removed on Unequip, and the tooltip is taken from the buff's BuffDesc.
 */
using System.Collections.Generic;

using MidBoss.Combat;
using MidBoss.Attributes;
using MidBoss.Entities.Masteries;
using MidBoss.Entities.StatusEffects;

namespace MidBoss.Entities.Abilities
{
    [Ability(ItemPrefix = "Paralyzing")]
    public class Paralytic : Ability
    {
        public Paralytic(IMobile owner)
            : base(owner, "Paralytic", null, false, true, false, 0, 0, 0, false, false, true, false, true, true, 0)
        {
        }

        public override void Equip(IMobile mobile)
        {
            base.Equip(mobile);

            // The buff is the only state this ability adds; the effect itself lives in
            // StatusEffects.Paralytic.
            mobile.Buffs.Add(new StatusEffects.Paralytic());
        }

        public override void Unequip(IMobile mobile)
        {
            base.Unequip(mobile);

            mobile.Buffs.Remove(new StatusEffects.Paralytic());
        }

        protected override string GetDesc()
        {
            return StatusEffects.Paralytic.BuffDesc;
        }
    }
}
