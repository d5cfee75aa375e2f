/*
 * A passive ability that puts a Carrion status effect on its bearer while equipped and removes it
 * on unequip. Its description and damage figures come from that status effect's static helpers.
 */
using System.Collections.Generic;
using Galsavel.Framework;
using Galsavel.Framework.Time;
using Galsavel.Framework.Xna.Particles;
using MidBoss.Attributes;
using MidBoss.Combat;
using MidBoss.Entities.StatusEffects;
using MidBoss.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.Entities.Abilities
{
	[Ability]
    public class Carrion : Ability
    {
		/// <summary>
		/// No icon, not innate, passive, untargeted, no range or costs, ends the turn, usable by
		/// NPCs, and can target static objects. isAttack is false, so the base tooltip shows no
		/// damage line even though the damage methods below are overridden.
		/// </summary>
		public Carrion(IMobile owner)
			: base(owner, "Carrion", null, false, true, false, 0, 0, 0, false, false, true, false, true, true)
		{
		}

		public override void Equip(IMobile mobile)
		{
			base.Equip(mobile);

			mobile.Buffs.Add(new StatusEffects.Carrion());
		}

		public override void Unequip(IMobile mobile)
		{
			base.Unequip(mobile);

			mobile.Buffs.Remove(new StatusEffects.Carrion());
		}

		protected override string GetDesc()
		{
			return StatusEffects.Carrion.BuffDesc(this.Owner, false);
		}

		public override int GetMinDamage()
		{
			return StatusEffects.Carrion.BuffGetMinDamage(this.Owner, true);
		}

		public override int GetMaxDamage()
		{
			return StatusEffects.Carrion.BuffGetMaxDamage(this.Owner, true);
		}

		public override string GetDamageType()
		{
			return StatusEffects.Carrion.BuffGetDamageType();
		}

	}
}
