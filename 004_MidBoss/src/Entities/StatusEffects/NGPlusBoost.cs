/*
 * Boost with no icon resource and no emitter. It adds an NGPlusBoostMod to four attributes of its
 * target: Violence, Cruelty, Adamancy and Relentlessness. Its description is simply its name.
 */
using System;
using MidBoss.Entities.Attributes;
using MidBoss.Graphics;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;

namespace MidBoss.Entities.StatusEffects
{
	public class NGPlusBoost : StatusEffect
	{
		private const string name = "NG+ Boost";
		private const StatusStackType stacking = StatusStackType.None;

		public const int Duration = 0;

		public NGPlusBoost() : 
			base(null, name, null, stacking, TimeSpan.FromSeconds(Duration), true, true, 0, 0)
		{
		}

		protected override void ApplyEffects()
		{
			base.ApplyEffects();

            // Unlike removal, applying checks neither Target nor the four attributes for null.
            Target.Violence.AddModifier(new NGPlusBoostMod());
            Target.Cruelty.AddModifier(new NGPlusBoostMod());
            Target.Adamancy.AddModifier(new NGPlusBoostMod());
			Target.Relentlessness.AddModifier(new NGPlusBoostMod());
		}

		protected override void RemoveEffects()
		{
			base.RemoveEffects();

			// Each attribute is checked on its own, so a null attribute skips only its own removal
			// and the rest still run.
			if (Target != null && Target.Violence != null)
				Target.Violence.RemoveModifier(new NGPlusBoostMod());
			if (Target != null && Target.Cruelty != null)
				Target.Cruelty.RemoveModifier(new NGPlusBoostMod());
			if (Target != null && Target.Adamancy != null)
				Target.Adamancy.RemoveModifier(new NGPlusBoostMod());
			if (Target != null && Target.Relentlessness != null)
				Target.Relentlessness.RemoveModifier(new NGPlusBoostMod());
		}

		protected override string GetDesc()
		{
			return BuffDesc;
		}

		public static string BuffName { get { return name; } }
		public static string BuffDesc { get { return name; } }
	}
}
