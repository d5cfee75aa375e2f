/*
 * Keeps a Biohazard buff on the mobile for as long as this ability is equipped, adding it in Equip
 * and removing it in Unequip, each after the base call; the description text is the buff's own
 * BuffDesc.
 */
using System.Collections.Generic;
using MidBoss.Attributes;
using MidBoss.Entities.StatusEffects;

namespace MidBoss.Entities.Abilities
{
    [Ability]
    public class Biohazard : Ability
    {
        public Biohazard(IMobile owner)
            : base(owner, "Biohazard", null, false, true, false, 0, 0, 0, false, false, true, false, true, true)
        {
        }

        public override void Equip(IMobile mobile)
        {
            base.Equip(mobile);

            mobile.Buffs.Add(new StatusEffects.Biohazard());
        }

        public override void Unequip(IMobile mobile)
        {
            base.Unequip(mobile);

            mobile.Buffs.Remove(new StatusEffects.Biohazard());
        }

        protected override string GetDesc()
        {
            return StatusEffects.Biohazard.BuffDesc;
        }
    }
}
