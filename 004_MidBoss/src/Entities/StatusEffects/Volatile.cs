/*
 * Hidden status effect that halves incoming Fire damage. It returns a reduction of 0.5 for Fire
 * and 0 for every other damage type.
 */
using System;
using MidBoss.Combat;
using MidBoss.Entities.Abilities;
using MidBoss.GUI;
using MidBoss.Graphics;
using Galsavel.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Xna;

namespace MidBoss.Entities.StatusEffects
{
	public class Volatile : StatusEffect
	{
		private const string name = "Volatile";
		private const StatusStackType stacking = StatusStackType.None;
		
		public Volatile() : base(null, name, "status_volatile", stacking, TimeSpan.FromSeconds(0), true, hidden: true)
		{
			
		}

		protected override string GetDesc()
		{
			return BuffDesc;
		}

		public override double GetDamageReduction(IMobile attacker, DamageType damageType, bool critical, bool isProc)
		{
			if (damageType == DamageType.Fire)
			{
				// This 0.5 and the "50%" text in BuffDesc are not linked, so both must be changed
				// together.
				return 0.5;
			}
			return 0;
		}

		public static string BuffName
		{
			get
			{
				return name;
			}
		}

		public static string BuffDesc 
		{
			get 
			{
				return "Fire damage reduced by 50%.";
			}
		}
	}
}
