/*
 * Hidden status effect that can refund the mana spent on an ability. Each ability with a positive
 * mana cost rolls a 15% chance against the holder's generator. On success it plays a spark and
 * implosion effect, returns the full ManaCost as mana, and writes a log line when the holder is
 * the player. The description text reads ProcChance, so it follows any change to that rate.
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
using Galsavel.Framework.Random;

namespace MidBoss.Entities.StatusEffects
{
	public class Respiration : StatusEffect
	{
		private const string name = "Respiration";
		private const StatusStackType stacking = StatusStackType.None;
		
		public Respiration() : base(null, name, "status_respiration", stacking, TimeSpan.FromSeconds(0), true, hidden: true)
		{
			
		}

		public override void OnUseAbility(Ability ability)
		{
			base.OnUseAbility(ability);
			if (Target != null && !Target.IsDead)
			{
				// Abilities that cost no mana never roll, so free skills cannot trigger a refund.
				if (ability.ManaCost > 0)
				{
					// A new generator is made when the holder has none, so the roll still takes
					// place.
					Random rand = (Target.Random ?? new MersenneTwister());

					if (rand.NextDouble() < ProcChance)
					{
						HitSparkEmitter emitter = new HitSparkEmitter(Target);

						// The spark duration is tripled first, because the implosion below copies
						// it as its emit duration so both effects last about as long.
						emitter.Duration = emitter.Duration.Multiply(3);
						emitter.Start();

						var implosion = new ImplosionEmitter(Target, Resources.GetTexture("particle_magic"));
						implosion.IsAttackEmitter = false;
						// The implosion is raised by half the holder's rendered height, so its
						// particles gather at the middle of the figure.
						implosion.Position += new Vector3D(0, Renderer.EntityWorldHeight(Target) * .5f, 0);
						implosion.Size = 0.67f;
						implosion.EmitDuration = emitter.Duration;
						implosion.EmitInterval = TimeSpan.FromSeconds(0.02);
						implosion.ParticleDuration = TimeSpan.FromSeconds(0.25);
						implosion.Distance = 3f;
						implosion.Start();

						// Give back mana
						Target.GainMana(ability.ManaCost);
						// The mana refund applies to any holder, but only the player gets the log
						// message.
						if(Target.IsPlayer)
							GameLog.Write(Engine.Colors.BeneficialLog, "You regain " + ability.ManaCost + " mana through respiration.");
					}
				}
			}
		}

		protected override string GetDesc()
		{
			return BuffDesc;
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
				return "When you cast a spell you have a " + (ProcChance.ToPercentage(0)) + " chance to get the Mana cost refunded.";
			}
		}

		public static double ProcChance
		{
			get
			{
				return 0.15;
			}
		}
	}
}
