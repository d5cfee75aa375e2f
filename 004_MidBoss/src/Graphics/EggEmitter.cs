/*
 * Animates one egg flying in an arc from one 3D point to another. Start registers the emitter and
 * emits a single particle. On each update that particle's elapsed time, kept in its Tag, is
 * advanced, and its fade, position and spin are worked out from the fraction of the flight
 * completed. When it arrives, both the particle and the emitter are marked done.
 */
using System;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Entities;

namespace MidBoss.Graphics
{
	public class EggEmitter : Emitter, IEmitter
	{
		private TimeSpan eggDuration;
		private Vector3D from, to;
		private bool isAttack = true;

		public EggEmitter(Vector3D from, Vector3D to)
			: base(Engine.ParticleSystem, from, Resources.GetTexture("particle_egg"), BlendState.AlphaBlend)
		{
			this.from = from;
			this.to = to;
			this.eggDuration = TimeSpan.FromSeconds(0.4 * (to - from).Length()); // 0.4 seconds per unit
		}

		protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
		{
			var time = Calc.Clamp((float)((TimeSpan)particle.Tag).Divide(eggDuration), 0f, 1f);
			// The egg fades in over the first tenth of the flight and then stays at full alpha.
			particle.Color = this.Color * Calc.Clamp(time * 10f, 0f, 1f) * this.Alpha;
			var dist = (to - from).Length();
			// The arc peaks at mid-flight at 1.25 times the distance: over 4 units the egg rises 5
			// units at time 0.5, and it sits on the straight line at both ends.
			var height = Math.Sin(time * MathHelper.Pi) * dist * 1.25; 
			particle.Position = new Vector3D(Calc.Lerp(from.X, to.X, time), Calc.Lerp(from.Y, to.Y, time) + height, Calc.Lerp(from.Z, to.Z, time));
			particle.Rotation = Calc.Wrap(particle.Rotation + (float)elapsed.TotalSeconds * 25f, MathHelper.TwoPi);
			particle.Tag = (TimeSpan)particle.Tag + elapsed;
			if (time >= 1)
			{
				particle.Dead = true;
				this.Done = true;
			}
		}

		public override Particle EmitParticle()
		{
			var particle = base.EmitParticle();
			particle.CanOverflow = false;
			particle.Rotation = (float)Random.NextDouble() * MathHelper.TwoPi;
			particle.Tag = TimeSpan.Zero;
			// The particle starts fully transparent; the first update gives it its real colour.
			particle.Color = this.Color * 0 * this.Alpha;
			return particle;
		}

		public void Start()
		{
			Engine.ParticleSystem.AddScaled(this);
			this.EmitParticle();
		}

		public TimeSpan EggDuration { get { return this.eggDuration; } }

		public bool AlwaysVisible { get; set; }

		public bool IsAttackEmitter { get { return this.isAttack; } set { this.isAttack = value; } }

		Vector3D IEmitter.Position { get { return base.Position; } set { base.Position = value; } }
	}
}
