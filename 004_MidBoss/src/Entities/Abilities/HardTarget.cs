/*
 * Passive ability that gives the mobile a HardTarget status effect while equipped and takes it off
 * on unequip. Its description is the effect's own BuffDesc.
 */
using System.Collections.Generic;

using Galsavel;
using Microsoft.Xna.Framework;

using MidBoss.Entities.StatusEffects;
using MidBoss.PC;
using MidBoss.Attributes;

namespace MidBoss.Entities.Abilities
{
    [Ability(ItemPrefix="Slippery")]
    public class HardTarget : Ability
    {
        public HardTarget(IMobile owner)
            : base(owner, "Hard Target", null,
            true, true, false, 0, 0, 0, false, false, true, false, true, true)
        { }

        public override void Equip(IMobile mobile)
        {
            base.Equip(mobile);

            mobile.Buffs.Add(new StatusEffects.HardTarget());
        }

        public override void Unequip(IMobile mobile)
        {
            base.Unequip(mobile);

            // Removal passes a fresh instance, so it depends on how Buffs matches effects rather
            // than on holding the added object.
            mobile.Buffs.Remove(new StatusEffects.HardTarget());
        }

        protected override string GetDesc()
        {
            return StatusEffects.HardTarget.BuffDesc;
        }
    }
}
