/*
 * Lowers the target's Accuracy and Evasion by 25 each for a set time and shows a blind particle
 * emitter. The constructors chain down to one that takes a TimeSpan. ApplyEffects adds a
 * BlindPenaltyMod to each attribute and RemoveEffects removes them. End stops the emitter before
 * the base end runs.
 */
using System;
using Galsavel.Framework;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using MidBoss.Entities.Attributes;
using MidBoss.Graphics;
using IEmitter = MidBoss.Graphics.IEmitter;

namespace MidBoss.Entities.StatusEffects
{
	public class Blind : StatusEffect
	{
		const string name = "Blind";
		const StatusStackType stacking = StatusStackType.Replace;

		public const int Duration = 7;

		Emitter emitter;

		#region Constructors

		/// <summary>
		/// The default Duration of 7 passes through the int constructor, which turns it into
		/// TimeSpan.FromSeconds(7).
		/// </summary>
		public Blind() : this(Duration)
		{
		}

		public Blind(int turns) : this(TimeSpan.FromSeconds(turns))
		{
		}

		public Blind(TimeSpan duration) : 
			base(
				null, name, 
				"status_blind", 
				stacking, 
				duration, 
				false, 
				true)
		{
		}

		#endregion

		#region Properties

		public static string BuffName
		{
			get { return name; }
		}

		public static string BuffDesc
		{
			get
			{
				// This 25 is written apart from the -25 in BlindPenaltyMod, so the two must be
				// changed together.
				return $"-{25.ToStringInvariant()} Accuracy and Evasion.";
			}
		}

		#endregion

		public override void ReloadGraphics()
		{
			base.ReloadGraphics();

			if (Target != null)
			{
				if (emitter != null)
				{
					emitter.Done = true;
				}

				// The field is typed as the framework Emitter, so it is cast to the game's
				// IEmitter alias to call Start.
				emitter = new BlindEmitter(Target);
				((IEmitter)emitter).Start();
			}
		}

		public override void Start()
		{
			base.Start();
			ReloadGraphics();
		}

		public override bool End(bool possessing)
		{
			// Marks the emitter Done whether or not base.End succeeds, unlike the god effects,
			// which wait for the result.
			if (emitter != null)
			{
				emitter.Done = true;
			}

			return base.End(possessing);
		}

		protected override void ApplyEffects()
		{
			base.ApplyEffects();

			// Each attribute gets its own modifier instance. RemoveEffects later passes new
			// instances to remove one from each.
			Target.Accuracy.AddModifier(new BlindPenaltyMod());
			Target.Evasion.AddModifier(new BlindPenaltyMod());
		}

		protected override void RemoveEffects()
		{
			base.RemoveEffects();

			if (Target != null &&
				Target.Accuracy != null)
			{
				Target.Accuracy.RemoveModifier(new BlindPenaltyMod());
			}

			if (Target != null &&
				Target.Evasion != null)
			{
				Target.Evasion.RemoveModifier(new BlindPenaltyMod());
			}
		}

		protected override string GetDesc()
		{
			return BuffDesc;
		}
	}

	public class BlindPenaltyMod : AttributeMod
	{
		public BlindPenaltyMod() : base(ModifierType.Final, AccuracyPenalty.BuffName, -25, false, 1)
		{
		}
	}
}
