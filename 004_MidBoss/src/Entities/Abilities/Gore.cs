/*
 * Ties the Gore buff to the equipped weapons rather than to equipping the ability. Every change to
 * equipped items re-evaluates the buff, and unequipping the ability removes it.
 */
using System.Collections.Generic;
using Galsavel.Framework;
using MidBoss.Attributes;
using MidBoss.Entities.StatusEffects;
using MidBoss.Items;
using MidBoss.PC;

namespace MidBoss.Entities.Abilities
{
    [Ability(ItemPrefix = "Goring")]
    public class Gore : Ability
    {
        public Gore(IMobile owner)
            : base(owner, "Gore", null, false, true, false, 0, 0, 0, false, false, true, false, true, true)
        {
        }

        public override void Unequip(IMobile mobile)
        {
            base.Unequip(mobile);

            mobile.Buffs.Remove(new StatusEffects.Gore());
        }

        public override void OnEquippedAbilitiesChanged(IEnumerable<Ability> abilities, IMobile mobile)
        {
            
        }

        /// <summary>
        /// The buff is added when either hand is empty, is not an IEquippable, or holds something
        /// unarmed. It is removed only when both hands hold armed equippables, so wielding two real
        /// weapons loses it.
        /// </summary>
        public override void OnEquippedItemsChanged(Equipment equipment, IMobile mobile)
        {
            IEquippable main = equipment.MainHand as IEquippable;
            IEquippable off = equipment.OffHand as IEquippable;

            if (main == null || main.IsUnarmed ||
                off == null || off.IsUnarmed)
            {
                mobile.Buffs.Add(new StatusEffects.Gore());
            }
            else
            {
                mobile.Buffs.Remove(new StatusEffects.Gore());
            }
        }

        protected override string GetDesc()
        {
            return StatusEffects.Gore.BuffDesc;
        }
    }
}
