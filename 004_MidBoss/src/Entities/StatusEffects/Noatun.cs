/*
 * Status effect that adds base attribute modifiers from a map of attribute names to values.
 * ApplyEffects matches each key against the target's attribute names and creates or updates one
 * NoatunMod on each match. When the base End succeeds, End removes NoatunMod from every attribute.
 * NoatunMod is the modifier type that lets both steps find these entries by
 * GetModifier<NoatunMod>().
 */
using System;
using System.Collections.Generic;
using MidBoss.Combat;
using MidBoss.Entities.Attributes;
using MidBoss.Items;
using MidBoss.Items.Equipment;
using MidBoss.PC;
using Microsoft.Xna.Framework;
using Player=MidBoss.PC.Player;

namespace MidBoss.Entities.StatusEffects
{
	public class Noatun : StatusEffect
	{
		private const string name   = "Noatun's Inventory";
		private const StatusStackType stacking = StatusStackType.None;

		/// <summary>
		/// Keys are compared with attribute names, and each value becomes the modifier strength.
		/// </summary>
		private Dictionary<string, int> mods;

		public static string EffectDesc
		{
			get { return "Your merchant inventory boosts your stats."; }
		}

		public static string EffectName { get { return name; } }

		public Noatun()
			: base(null, name, "status_noatun", stacking, TimeSpan.Zero, true)
		{
			// The parameterless constructor starts with an empty map, so applying it changes no
			// attribute.
			mods = new Dictionary<string, int>();
		}

		public Noatun(Dictionary<string, int> mods, IEntity source = null)
			: base(source, name, "status_noatun", stacking, TimeSpan.Zero, true)
		{
			// The dictionary reference is stored, not copied, so later changes by the caller show
			// up on the next ApplyEffects.
			this.mods = mods;
		}

		public override bool End(bool possessing)
		{
			var result = base.End(possessing);
			if (Target != null)
			{
				if (result)
				{
					// Every attribute is scanned, not only the keys in mods, so modifiers are
					// still removed if the map changed after they were applied.
					foreach (ModifiableAttribute item in Target.Attributes)
					{
						var mod = item.GetModifier<NoatunMod>();
						if (mod != null) item.RemoveModifier(mod);
					}
				}
			}
			return result;
		}

		protected override void ApplyEffects()
		{
			// With no target there are no attributes to change, so the base application is skipped
			// too.
			if (Target == null) return;

			base.ApplyEffects();
			foreach (var kvp in mods)
			{
				foreach (var item in Target.Attributes)
				{
					if (item.Name == kvp.Key)
					{
						// Reusing an existing mod keeps one NoatunMod per attribute. Applying a
						// key mapped to 3 twice leaves a single mod of 3, not 6.
						var mod = item.GetModifier<NoatunMod>();
						if (mod == null)
						{
							mod = new NoatunMod(kvp.Value);
							item.AddModifier(mod);
						}
						else mod.BaseValue = kvp.Value;
					}
				}
			}
		}

		protected override string GetDesc() { return EffectDesc; }
	}

	public class NoatunMod : AttributeMod
	{
		/// <summary>
		/// The parameterless form uses strength 1. Both forms create a Base-type modifier named
		/// after the effect.
		/// </summary>
		public NoatunMod()
			: base(ModifierType.Base, Noatun.EffectName, 1)
		{ }

		public NoatunMod(int strength)
			: base(ModifierType.Base, Noatun.EffectName, strength)
		{ }
	}
}
