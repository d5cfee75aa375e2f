/*
 * Keeps a Devyn blessing on the target. In this code its only effects are its name, its
 * description and one god-buff particle emitter. Start runs the base start and then
 * ReloadGraphics, which builds the emitter. End takes the emitter out of the particle system only
 * when the base end reports success.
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
	public class AetherRespiration : StatusEffect
	{
		const string name = "Aether Respiration";
		const StatusStackType stacking = StatusStackType.Replace;

		public const int Duration = 0;

		GodBuffEmitter emitter;

		#region Constructors

		public AetherRespiration() : base(null, name, "status_devyn", stacking, TimeSpan.FromSeconds(0), true, true)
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
				return "Devyn has blessed you with aether respiration, when acting you regain half as much mana as you would gain while passing your turn.";
			}
		}

		#endregion
		#endregion

		/// <summary>
		/// Marks any earlier emitter Done before making a new one, so repeated reloads replace the
		/// effect instead of stacking emitters. With no Target nothing is built.
		/// </summary>
		public override void ReloadGraphics()
		{
			base.ReloadGraphics();

			if (Target != null)
			{
				if (emitter != null)
				{
					emitter.Done = true;
				}

				emitter = new GodBuffEmitter(Target, God.FromName("Devyn"), false);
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
			// The base result decides whether the emitter is removed, and it is also returned
			// unchanged to the caller.
			var res = base.End(possessing);

			if (res && emitter != null)
			{
				Engine.ParticleSystem.Remove(emitter);
			}

			return res;
		}

		protected override string GetDesc()
		{
			return BuffDesc;
		}
	}
}
