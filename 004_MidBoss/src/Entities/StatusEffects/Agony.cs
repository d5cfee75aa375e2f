/*
 * Turns each damaging hit on the target into one more Torment stack. Torment stacks by intensity,
 * and its own damage reduction does the rest, so Agony only has to add a new Torment per hit.
 */
using System;
using System.Collections.Generic;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using MidBoss.Combat;
using MidBoss.Entities.Attributes;

namespace MidBoss.Entities.StatusEffects
{
	public class Agony : StatusEffect
	{
		const string name = "Agony";
		const StatusStackType stacking = StatusStackType.None;

		#region Constructors

		public Agony() : base(null, name, "status_agony", stacking, TimeSpan.FromSeconds(0), true, true)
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
				return "Every time you take damage you gain a stack of Torment. Each stack of Torment reduces damage taken by 2%.";
			}
		}

		#endregion
		#endregion

		protected override string GetDesc()
		{
			return BuffDesc;
		}

		public override void OnTookDamage(IMobile source, DamageType damageType, bool critical, bool isProc, int damage, IEnumerable<IEntity> allSources = null)
		{
			// A hit that deals zero or negative damage adds no stack.
			if (damage <= 0)
			{
				return;
			}

			// With no target or no buff list the hit is ignored instead of throwing.
			if (Target != null && Target.Buffs != null)
			{
				Target.Buffs.Add(new Torment());
			}
		}
	}
}
