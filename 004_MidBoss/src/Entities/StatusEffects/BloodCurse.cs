/*
 * Keeps a Trask curse that stops all healing on the target, with a god-curse emitter started on
 * Start and removed once End succeeds.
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
	public class BloodCurse : StatusEffect
	{
		const string name = "Blood Curse";
		const StatusStackType stacking = StatusStackType.Replace;

		public const int Duration = 0;

		GodCurseEmitter emitter;

		#region Constructors

		public BloodCurse() : base(null, name, "status_trask", stacking, TimeSpan.FromSeconds(0), false, true)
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
				return "Trask's curse has disabled your body's ability to heal.";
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

				emitter = new GodCurseEmitter(Target, God.FromName("Trask"));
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

		public override void OnHeal(IMobile source, bool isProc, ref int healing, System.Collections.Generic.IEnumerable<IEntity> allSources = null)
		{
			// Only positive amounts are cleared; zero or negative amounts pass through unchanged.
			// Because healing is passed by ref, the caller sees the new value, so a heal of 25
			// becomes 0.
			if (healing > 0)
			{
				healing = 0;
			}
		}

		protected override string GetDesc()
		{
			return BuffDesc;
		}
	}
}
