/*
 * Keeps a Trask blessing that puts a Final-type health modifier on the target while it is active,
 * and shows a god-buff emitter. ApplyEffects adds an ApexPredatorMod to Health and RemoveEffects
 * takes one off again. Start, ReloadGraphics and End handle the emitter in the same way as the
 * other god blessings.
 */
using System;
using Microsoft.Xna.Framework;
using MidBoss.Entities.Attributes;
using MidBoss.Entities.Masteries;
using MidBoss.Environments;
using MidBoss.Environments.Gods;
using MidBoss.Graphics;
using MidBoss.GUI;

namespace MidBoss.Entities.StatusEffects
{
	public class ApexPredator : StatusEffect
	{
		const string name = "Apex Predator";
		const StatusStackType stacking = StatusStackType.Replace;

		public const int Duration = 0;

		GodBuffEmitter emitter;

		#region Constructors

		public ApexPredator() : base(null, name, "status_trask", stacking, TimeSpan.FromSeconds(0), true, true)
		{
		}

		#endregion

		#region Properties
		#region Static

		public static string BuffName
		{
			get { return name; }
		}

		public static string BuffDesc
		{
			get
			{
				return "Trask has blessed you with apex predator, your health is doubled.";
			}
		}

		#endregion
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

				emitter = new GodBuffEmitter(Target, God.FromName("Trask"), false);
				emitter.Start();
			}
		}

		public override void Start()
		{
			base.Start();
			ReloadGraphics();
		}

		public override bool End(bool possessing)
		{
			var res = base.End(possessing);

			if (res && emitter != null)
			{
				Engine.ParticleSystem.Remove(emitter);
			}

			return res;
		}

		protected override void ApplyEffects()
		{
			base.ApplyEffects();

			// Expects Target and its Health to be set, because unlike RemoveEffects it does no
			// null check.
			Target.Health.AddModifier(new ApexPredatorMod());
		}

		protected override void RemoveEffects()
		{
			base.RemoveEffects();

			if (Target != null &&
				Target.Health != null)
			{
				// Passes a new ApexPredatorMod rather than the instance added in ApplyEffects, so
				// removal depends on how Health matches modifiers; every instance is built with
				// the same arguments.
				Target.Health.RemoveModifier(new ApexPredatorMod());
			}
		}

		protected override string GetDesc()
		{
			return BuffDesc;
		}
	}

	public class ApexPredatorMod : AttributeMod
	{
		/// <summary>
		/// A Final-type modifier named after the buff, with value 1.
		/// </summary>
		public ApexPredatorMod() : base(ModifierType.Final, ApexPredator.BuffName, 1, false, 1)
		{
		}
	}
}
