/*
 * Passive ability that adds the Rot status effect on equip and removes it on unequip. Its item
 * suffix is Immunity rather than its own name, and its description is Rot.BuffDesc.
 */
using System.Collections.Generic;

using MidBoss.Combat;
using MidBoss.Attributes;
using MidBoss.Entities.Masteries;
using MidBoss.Entities.StatusEffects;

namespace MidBoss.Entities.Abilities
{
    [Ability(ItemSuffix = "Immunity")]
    public class Rot : Ability
    {
        public Rot(IMobile owner)
            : base(owner, "Rot", null, true, true, false, 0, 0, 0, false, false, true, false, true, true, 0)
        {
        }

        public override void Equip(IMobile mobile)
        {
            base.Equip(mobile);

            // All of this ability's behaviour is carried by the buff added here.
            mobile.Buffs.Add(new StatusEffects.Rot());
        }

        public override void Unequip(IMobile mobile)
        {
            base.Unequip(mobile);

            mobile.Buffs.Remove(new StatusEffects.Rot());
        }

        protected override string GetDesc()
        {
            return StatusEffects.Rot.BuffDesc;
        }
    }
}
