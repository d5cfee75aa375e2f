/*
 * Passive ability that keeps an Underfoot status effect on the mobile while equipped, adding it on
 * equip and removing it on unequip. Its description text is the effect's BuffDesc.
 */
using System.Collections.Generic;

using Galsavel;
using Microsoft.Xna.Framework;

using MidBoss.Entities.StatusEffects;
using MidBoss.PC;
using MidBoss.Attributes;

namespace MidBoss.Entities.Abilities
{
    [Ability(ItemSuffix="Obfuscation")]
    public class Underfoot : Ability
    {
        public Underfoot(IMobile owner)
            : base(owner, "Underfoot", null,
            false, true, false, 0, 0, 0, false, false, true, false, true, true)
        { }

        public override void Equip(IMobile mobile)
        {
            base.Equip(mobile);

            mobile.Buffs.Add(new StatusEffects.Underfoot());
        }

        public override void Unequip(IMobile mobile)
        {
            base.Unequip(mobile);

            // A new instance is passed to Remove, so removal depends on how Buffs matches effects.
            mobile.Buffs.Remove(new StatusEffects.Underfoot());
        }

        protected override string GetDesc()
        {
            return StatusEffects.Underfoot.BuffDesc;
        }
    }
}
