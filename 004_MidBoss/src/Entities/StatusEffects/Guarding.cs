/*
 * Status effect linked to the Guard ability. It reduces incoming physical and magical damage by
 * Guard's reduction for the target, and tints the target with a pulsing yellow palette colour. It
 * also keeps the ability's toggle state in step with the effect: ending the effect toggles the
 * ability off, and restoring it from XML toggles it back on.
 */
using System;
using MidBoss.Combat;
using MidBoss.Entities.Abilities;
using MidBoss.Entities.Attributes;
using MidBoss.Graphics;
using Galsavel.Framework.Xna;
using Galsavel.Framework;
using Microsoft.Xna.Framework;
using System.Xml.Linq;

namespace MidBoss.Entities.StatusEffects
{
	public class Guarding : StatusEffect
	{
		private const string name = "Guarding";
		private const StatusStackType stacking = StatusStackType.None;

		/// <summary>
		/// A single Guard built with a null argument is shared by all instances. It is read only
		/// for its InternalName.
		/// </summary>
		private static readonly Guard ablInstance = new Guard(null);

		public Guarding() : 
			base(	null, 
				name,
				"status_guard",
				stacking,
				TimeSpan.FromSeconds(0),
				true,
				true,
				0,
				0,
				true,
				false,
				null,
				false,
				false,
				null,
				3,
				0,
				ablInstance.InternalName)
		{
		}

		protected override string GetDesc()
		{
            // The stamina figure in the text is the literal 3, not a value read back from the
            // effect.
            return string.Format("Reduces damage by {0}, costs {1} stamina at the start of every turn.",
                Guard.GetReduction(Target).ToPercentage(0, false), 3);
		}

		public static string BuffName { get { return name; } }

		public override double GetDamageReduction(IMobile attacker, DamageType damageType, bool critical, bool isProc)
		{
			// Damage from the target itself, and any type other than physical or magical, passes
			// through with zero reduction.
			if(attacker != Target && ((damageType == DamageType.Physical || damageType == DamageType.Magical)))
				return Guard.GetReduction(Target);
			else
				return 0;
		}

		public override bool End(bool possessing)
		{
			bool ended = base.End(possessing);

			// The ability toggle is ended only when the base confirms the end and a target is
			// still attached.
			if (ended && Target != null)
				Target.ToggleEnded(ablInstance.InternalName);

			return ended;
		}

		public override StatusEffect FromXml(XElement xml)
		{
			var effect = base.FromXml(xml);

			// This requires base.FromXml to return an effect with a non-null Target, because the
			// loaded target's Guard toggle is switched back on here.
			effect.Target.ToggleOn(ablInstance.InternalName);

			return effect;
		}

		public override Color? EntityColor
		{
			get
			{
				// The seed modulo 5000 gives each target a phase offset below five seconds. For
				// example, seed 12345 gives 2345 ms. With no target the offset is zero.
				TimeSpan time = TimeSpan.FromMilliseconds((Target != null ? Target.Seed : 0) % 5000);

				return Engine.Palette.GetPaletteColor(Color.Yellow, Color.Yellow, Color.Yellow, 0.3f * Calc.WaveF(Timing.GameTime + time, 5));
			}
		}
	}
}
