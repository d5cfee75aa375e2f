/*
 * Status effect created with TimeSpan.Zero and no stacking that changes nine target attributes
 * through AnimatedMod modifiers sized from a bonus. The weapon flag moves the larger share from
 * Toughness and Resistance to Strength and Focus. ApplyEffects adds or updates one AnimatedMod per
 * attribute, and End strips them after the base effect ends.
 */
using System;
using MidBoss.Combat;
using MidBoss.Entities;
using MidBoss.Entities.Attributes;
using MidBoss.Graphics;
using Galsavel.Framework.Xna.Particles;
using Galsavel.Framework.Xna;
using Galsavel.Framework;
using Microsoft.Xna.Framework;

namespace MidBoss.Entities.StatusEffects
{
	/// <summary>
	/// An enchantment wants to animate the victim with special attributes until it wears off.
	/// </summary>
	public class Animated : StatusEffect
	{
		private const string name = "Animated";
		private const StatusStackType stacking = StatusStackType.None;

        private int bonus;
        private bool weapon;

		/// <summary>
		/// The parameterless form leaves bonus at 0 and weapon false, so every applied mod is worth
		/// 0.
		/// </summary>
		public Animated() : 
				base(	null,
						name,
						"status_enchanted",
						stacking,
						TimeSpan.Zero,
						true,
						false)
		{
		}

        public Animated(int bonus, bool weapon, IEntity source = null) :
                base(	source,
						name,
						"status_enchanted",
						stacking,
						TimeSpan.Zero,
						true,
						false)
        {
            this.bonus = bonus;
            this.weapon = weapon;
        }

		public override bool End(bool possessing)
		{
			bool ended = base.End(possessing);

			if (Target != null)
			{
				// Mods are removed only when the base End reports that the effect ended; otherwise
				// they remain.
				if (ended)
				{
					// Remove the modifiers.
					foreach (CoreAttribute attr in Target.CoreAttributes)
					{
						AnimatedMod existingMod = attr.GetModifier<AnimatedMod>();
						if (existingMod != null)
							attr.RemoveModifier(existingMod);
					}
				}
			}

			return ended;
		}

		protected override void ApplyEffects()
		{
            if (Target == null)
                return;

			base.ApplyEffects();

            // The arithmetic is integer: bonus 5 with weapon gives Strength and Focus 7 and
            // Toughness and Resistance 5, and without weapon those values swap. Power, Force and
            // Spirit get 2, while Constitution and Endurance get 5.
            ApplyToAttribute(Target.Strength, weapon ? bonus * 3/2 : bonus);
            ApplyToAttribute(Target.Power, bonus / 2);

            ApplyToAttribute(Target.Focus, weapon ? bonus * 3/2 : bonus);
            ApplyToAttribute(Target.Force, bonus / 2);

            ApplyToAttribute(Target.Toughness, !weapon ? bonus * 3 / 2 : bonus);
            ApplyToAttribute(Target.Resistance, !weapon ? bonus * 3 / 2 : bonus);

            ApplyToAttribute(Target.Constitution, bonus);
            ApplyToAttribute(Target.Endurance, bonus);
            ApplyToAttribute(Target.Spirit, bonus/2);
		}

        void ApplyToAttribute(MidBoss.Entities.Attributes.ModifiableAttribute attr, int bonus)
        {
            if(attr == null)
                return;

            // Reusing an existing AnimatedMod keeps one per attribute, so repeated calls overwrite
            // values rather than stack them; the parameter bonus shadows the field and holds the
            // already scaled value.
            AnimatedMod mod = attr.GetModifier<AnimatedMod>();

            if(mod == null)
            {
                mod = new AnimatedMod(bonus);
                attr.AddModifier(mod);
            }
            else
            {
                mod.BaseValue = bonus;
            }
        }

		protected override string GetDesc()
		{
			return EffectDesc;
		}

		public static string EffectDesc { get { return "An enchantment animates you and increases your attributes."; } }

		public static string EffectName { get { return name; } }
	}
}
