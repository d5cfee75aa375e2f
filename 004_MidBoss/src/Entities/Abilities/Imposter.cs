/*
 * Passive ability that grants the Imposter status effect on equip, but only when the mobile's form
 * name is not Imp. It removes the effect on unequip.
 */
using System.Collections.Generic;

using Galsavel;
using Microsoft.Xna.Framework;

using MidBoss.Entities.StatusEffects;
using MidBoss.PC;
using MidBoss.Attributes;

namespace MidBoss.Entities.Abilities
{
    [Ability]
    public class Imposter : Ability
    {
        public Imposter(IMobile owner)
            : base(owner, "Imposter", null,
            true, true, false, 0, 0, 0, false, true, true, false, true, true)
        { }

        public override void Equip(IMobile mobile)
        {
            base.Equip(mobile);

            if (mobile.FormName != "Imp")
            {
                mobile.Buffs.Add(new StatusEffects.Imposter());
            }
        }

        public override void Unequip(IMobile mobile)
        {
            base.Unequip(mobile);

            // Called even when Equip skipped the add because the form was Imp.
            mobile.Buffs.Remove(new StatusEffects.Imposter());
        }

        protected override string GetDesc()
        {
            return StatusEffects.Imposter.BuffDesc;
        }
    }
}
