/*
 * Passive ability that adds the Reanimate status effect while equipped and removes it on unequip.
 * The buff type is Reanimate, not Reanimation, and its BuffDesc serves as this ability's
 * description.
 */
using System.Collections.Generic;

using MidBoss.Combat;
using MidBoss.Attributes;
using MidBoss.Entities.Masteries;
using MidBoss.Entities.StatusEffects;

namespace MidBoss.Entities.Abilities
{
    [Ability(ItemSuffix = "Reanimation")]
    public class Reanimation : Ability
    {
        public Reanimation(IMobile owner)
            : base(owner, "Reanimation", null, true, true, false, 0, 0, 0, false, false, true, false, true, true, 0)
        {
        }

        public override void Equip(IMobile mobile)
        {
            base.Equip(mobile);

            // Equip and Unequip must name the same buff type, or the buff would stay after the
            // ability is removed.
            mobile.Buffs.Add(new StatusEffects.Reanimate());
        }

        public override void Unequip(IMobile mobile)
        {
            base.Unequip(mobile);

            mobile.Buffs.Remove(new StatusEffects.Reanimate());
        }

        protected override string GetDesc()
        {
            return StatusEffects.Reanimate.BuffDesc;
        }
    }
}
