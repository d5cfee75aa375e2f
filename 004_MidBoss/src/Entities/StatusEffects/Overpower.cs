/*
 * Gives physical, non-proc hits on mobile victims a chance to stun them, which pushes back the
 * victim's next turn. OnHitEffects rolls the owner's Random, and on success writes a log line and
 * shows a "Stunned" marker over the victim.
 */
using System;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using MidBoss.Combat;
using MidBoss.Entities.Attributes;
using MidBoss.Graphics;
using MidBoss.GUI;

namespace MidBoss.Entities.StatusEffects
{
	public class Overpower : StatusEffect
	{
		const string name = "Overpower";
		const StatusStackType stacking = StatusStackType.None;

		#region Constructors

		public Overpower() : base(null, name, "status_overpower", stacking, TimeSpan.FromSeconds(0), true, true)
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
				return "Your physical attacks have a 10% chance to stun. Stun chance and time is doubled for critical hits.";
			}
		}

		#endregion
		#endregion

		protected override string GetDesc()
		{
			return BuffDesc;
		}

		public override void OnHitEffects(IAttackable victim, DamageType damageType, bool critical, bool isProc)
		{
			if (isProc || damageType != DamageType.Physical)
			{
				return;
			}

			var mobile = victim as IMobile;
			if (mobile == null)
			{
				return;
			}

			// With no owner or no Random, nothing is rolled and no stun happens.
			if (Target != null && Target.Random != null)
			{
				// The chance is 0.10 normally and 0.20 on a critical.
				if (Target.Random.NextDouble() < (critical ? 0.20 : 0.10))
				{
					// The stun delays the victim by one TurnTime, or two on a critical; with a
					// TurnTime of 100, a critical adds 200 to NextTurn.
					mobile.NextTurn += mobile.TurnTime * (critical ? 2 : 1);
					GameLog.Write(Engine.Colors.GetLogColor(true, Target, mobile), $"{Target.FormatName(false, null, true)} attack stunned {mobile.FormatName(true, Target, false)}.");
					Engine.DamageParticles.AddStatus("Stunned", mobile);
				}
			}
		}
	}
}
