/*
 * Ties the Arcane ability to the Arcane status effect: equipping adds a StatusEffects.Arcane buff
 * to the mobile after the base equip step, and unequipping removes one after the base unequip
 * step.
 */
using System.Collections.Generic;
using Galsavel.Framework;
using MidBoss.Attributes;
using MidBoss.Entities.StatusEffects;
using MidBoss.Items;
using MidBoss.PC;

namespace MidBoss.Entities.Abilities
{
    [Ability]
    public class Arcane : Ability
    {
        public Arcane(IMobile owner)
            : base(owner, "Arcane", null, true, true, false, 0, 0, 0, false, false, true, false, true, true)
        {
        }

        public override void Equip(IMobile mobile)
        {
            base.Equip(mobile);

            // The qualified name is needed because this ability class is also called Arcane.
            mobile.Buffs.Add(new StatusEffects.Arcane());
        }

        public override void Unequip(IMobile mobile)
        {
            base.Unequip(mobile);

            mobile.Buffs.Remove(new StatusEffects.Arcane());
        }

        protected override string GetDesc()
        {
            return StatusEffects.Arcane.BuffDesc;
        }
    }
}
