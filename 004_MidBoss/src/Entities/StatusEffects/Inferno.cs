/*
 * Hidden status effect that gives its holder a chance to answer incoming damage with a fire blast
 * around itself. On qualifying damage it rolls ProcChance against the holder's generator. On
 * success it queues an animation, then an area attack of range 2 chained to run after it. When
 * that attack starts, it is resolved only if the holder is still alive. BuffDesc builds its text
 * from the static tuning properties.
 */
using System;
using MidBoss.Combat;
using MidBoss.Entities.Abilities;
using MidBoss.GUI;
using MidBoss.Graphics;
using Galsavel.Framework;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Xna;

namespace MidBoss.Entities.StatusEffects
{
	public class Inferno : StatusEffect
	{
		private const string name = "Inferno";
		private const StatusStackType stacking = StatusStackType.None;
		private static NewAoEAttack sv;
		
		public Inferno() : base(null, name, "status_inferno", stacking, TimeSpan.FromSeconds(0), true, hidden: true)
		{
		}

		protected override string GetDesc()
		{
			return BuffDesc;
		}

		public override void OnTookDamage(IMobile source, DamageType damageType, bool critical, bool isProc, int damage, System.Collections.Generic.IEnumerable<IEntity> allSources = null)
		{
			// Damage already flagged as a proc is ignored, so only non-proc hits can trigger the
			// roll.
			if (isProc)
				return;
			if (Target == null || Target.IsDead)
				return;

			if (Target.Random.NextDouble() < ProcChance)
			{
				// Range 2 matches the radius quoted in BuffDesc, and every attack the factory
				// builds is itself flagged IsProc.
				var aoe = new InfernoAoE(Target, AoEAttack.GetAttacks(Target, 2, delegate(IMobile s, IAttackable t) {
					return new InfernoAttack(s, t) 
					{
						_IsNext = true,
						IsProc = true 
					};
				}).ToList());
				// Only the animation is queued; the area attack runs as its Next action, so the
				// blast follows the animation rather than running alongside it.
				var start = new AnimationAction(source, new InfernoAnimation(Target));
				start.Next = aoe;

				aoe.OnStart += delegate(GameAction a) { Started(aoe, Target); };

				ActiveActions.AddToQueue(start);
			}
		}

		/// <summary>
		/// The holder is checked again at start time because it may have died while the animation
		/// played. A dead or missing holder cancels the attack instead of resolving it.
		/// </summary>
		private void Started(AoEAttack attack, IMobile source)
		{
			if (source == null || source.IsDead)
			{
				attack.Cancel();
			}
			else
			{
				attack.Resolve();
			}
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
				// Every figure in the text comes from the static properties below, so changing one
				// of them also changes the description.
				return ProcChance.ToPercentage(0) + " chance to deal " + MinForceDamage.ToStringInvariant() +
					" + Affliction * " + ForceMultiplier.ToStringInvariant() + " " + BaseAttack.DamageTypeToString(DamageType.Fire) +
				" damage as a point blank area of effect with a range of 2 when you take damage. Has a " + BurnChance.ToPercentage(0) +
				" chance to inflict Burn. " + Burn.EffectDesc;
			}
		}

		public static double ProcChance
		{
			get
			{
				return 0.2;
			}
		}

		public static double MinForceDamage
		{
			get
			{
				return 4;
			}
		}

		public static double ForceMultiplier
		{
			get
			{
				return 0.05;
			}
		}

		public static double BurnChance
		{
			get
			{
				return 0.5;
			}
		}
	}
}
