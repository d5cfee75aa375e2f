/*
 * Grants the Agility buff while this ability is equipped. Equip runs the base step and then adds
 * the buff, and Unequip runs the base step and then removes it. The description is read from the
 * buff itself, so the two texts cannot drift apart.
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
    public class Agile : Ability
    {
        public Agile(IMobile owner)
            : base(owner, "Agile", null, true, true, false, 0, 0, 0, false, false, true, false, true, true)
        {
        }

        public override void Equip(IMobile mobile)
        {
            base.Equip(mobile);

            mobile.Buffs.Add(new Agility());
        }

        public override void Unequip(IMobile mobile)
        {
            base.Unequip(mobile);

            mobile.Buffs.Remove(new Agility());
        }

        protected override string GetDesc()
        {
            return Agility.BuffDesc;
        }
    }
}
