/*
 * Grants the Tough status effect while this ability is equipped: Equip adds it after the base
 * step, and Unequip removes it after the base step.
 */
using System.Collections.Generic;
using Galsavel.Framework;
using MidBoss.Attributes;
using MidBoss.Entities.StatusEffects;
using MidBoss.Items;
using MidBoss.PC;

namespace MidBoss.Entities.Abilities
{
    [Ability(ItemPrefix = "Unyielding")]
    public class Tough : Ability
    {
        public Tough(IMobile owner)
            : base(owner, "Tough", null, false, true, false, 0, 0, 0, false, false, true, false, true, true)
        {

        }

        public override void Equip(IMobile mobile)
        {
            base.Equip(mobile);

            // The status effect is fully qualified because this ability class is also named Tough.
            mobile.Buffs.Add(new Entities.StatusEffects.Tough());
        }

        public override void Unequip(IMobile mobile)
        {
            base.Unequip(mobile);

            mobile.Buffs.Remove(new Entities.StatusEffects.Tough());
        }

        protected override string GetDesc()
        {
            // The description is taken from the buff, so the ability and the buff always show the
            // same text.
            return Entities.StatusEffects.Tough.BuffDesc;
        }
    }
}
