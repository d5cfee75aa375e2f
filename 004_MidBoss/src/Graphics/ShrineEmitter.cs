/*
 * Shows two particles just above an entity, using a god's particle texture and blend. Over the
 * first 0.67 seconds of the emitter's own time, both fade in and shrink; after that they lose
 * energy and fade out until they die. Start registers the emitter and emits both particles,
 * tagging one true and one false so UpdateParticle can pick a start size. Update advances the
 * shared time that UpdateParticle reads.
 */
using System;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using MidBoss.Entities;
using MidBoss.Environments.Gods;

namespace MidBoss.Graphics
{
	public class ShrineEmitter : Emitter, IEmitter
	{
		bool isAttack;

		EasingFormula ease;
		TimeSpan time;

		public bool AlwaysVisible { get; set; }
		public ShrineEmitter(IEntity entity, God god) : base(Engine.ParticleSystem, Renderer.EntityToWorld(entity) + new Vector3D(0.1, 2, 0.1), Resources.GetTexture(god.ParticleResource), god.ParticleBlend)
		{
			this.ease = new SineEase(EaseMode.Out);
		}

		public override void Update(TimeSpan elapsed)
		{
			// Time is the emitter's age, shared by both particles, not each particle's own age.
			time += elapsed;
			base.Update(elapsed);
		}

		protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
		{
			var start = TimeSpan.FromSeconds(0.67);
			if (time < start)
			{
				var amt = (float)ease.EaseF(Calc.Clamp(time.Divide(start), 0, 1));
				// Energy drops from 1 to 0.5 as amt reaches 1, so the fade phase starts at half
				// energy.
				particle.Energy = 1 - amt/2;
				particle.Color = Color.White * amt * 0.5f;
				// The particle tagged true starts larger, shrinking from 15 rather than 10 down to
				// 1.
				if ((bool)particle.Tag)
				{
					particle.Size = Calc.Lerp(15f, 1f, amt);
				}
				else
				{
					particle.Size = Calc.Lerp(10f, 1f, amt);
				}
			}
			else
			{
				// At a third per second, half energy runs out in about 1.5 seconds; the colour
				// factor of energy times 2 times 0.5 starts at 0.5, matching the end of the first
				// phase.
				particle.Energy -= (float)elapsed.TotalSeconds / 3;
				particle.Color = (Color.White * (particle.Energy * 2)) * 0.5f;
			}
			if (particle.Energy <= 0)
			{
				particle.Dead = true;
			}
		}

		public void Start()
		{
			Engine.ParticleSystem.AddScaled(this);
			var p = EmitParticle();
			p.CanOverflow = false;
			// Starting transparent hides the particles until UpdateParticle sets their colour.
			p.Color = Color.Transparent;
			p.Tag = false;

			var p2 = EmitParticle();
			p2.CanOverflow = false;
			p2.Color = Color.Transparent;
			p2.Tag = true;
		}

		public bool IsAttackEmitter
		{
			get { return isAttack; }
			set { isAttack = value; }
		}

		Vector3D IEmitter.Position
		{
			get { return base.Position; }
			set { base.Position = value; }
		}
	}
}
