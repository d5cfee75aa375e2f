/*
 * Keeps a Trask blessing that adds damage against undead, magical or mechanical creatures.
 * GetDamageMultiplier is asked about each attack and returns 0.10 for a matching victim and 0 for
 * any other. The god-buff emitter is started by Start and removed once End succeeds.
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
	public class BaneOfTheUnnatural : StatusEffect
	{
		const string name = "Bane of the Unnatural";
		const StatusStackType stacking = StatusStackType.Replace;

		public const int Duration = 0;

		GodBuffEmitter emitter;

		#region Constructors

		public BaneOfTheUnnatural() : base(null, name, "status_trask", stacking, TimeSpan.FromSeconds(0), true, true)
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
				return "Trask has blessed you with bane of the unnatural, you deal +10% damage to undead, magical or mechanical creatures.";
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

				emitter = new GodBuffEmitter(Target, God.FromName("Trask"), true);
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

		/// <summary>
		/// A victim that is not an IMobile has no creature type to test, so it gets 0.
		/// </summary>
		public override double GetDamageMultiplier(Combat.IAttackable victim, Combat.DamageType damageType, bool critical, bool isProc, bool isRanged)
		{
			var m = victim as IMobile;
			if (m != null)
			{
				// Each flag is tested with HasFlag, so a creature that carries several type flags
				// qualifies if any one of these three is among them.
				if (m.Type.HasFlag(CreatureType.Undead) ||
					m.Type.HasFlag(CreatureType.Magical) ||
					m.Type.HasFlag(CreatureType.Mechanical))
				{
					return 0.10;
				}
			}

			return 0;
		}

		protected override string GetDesc()
		{
			return BuffDesc;
		}
	}
}
