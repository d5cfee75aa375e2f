/*
 * Emits flickering particles above an entity, using the god's particle texture and blend. Each
 * emitted particle gets energy between 0.5 and 1 and sets a new random emit interval of 0–2 s.
 * Each update drains one unit of energy per second, kills the particle at zero, and places it
 * above the entity's current height. Start registers the emitter, attaches it to the entity and
 * emits one particle at once.
 */
using System;
using Galsavel.Framework;
using MidBoss.Entities;
using MidBoss.Environments.Gods;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;

namespace MidBoss.Graphics
{
	public class GodCurseEmitter : Emitter, IEmitter
	{
		private IEntity entity;
		private God god;
		private TimeSpan randomTime;
		private bool isAttack;

		public GodCurseEmitter (IEntity entity, God god) : base (Engine.ParticleSystem, Renderer.EntityToWorld (entity), Resources.GetTexture (god.ParticleResource + "_small"), god.ParticleBlend)
		{
			this.entity = entity;
			this.god = god;
			EmitInterval = TimeSpan.FromSeconds (Random.NextDouble () * 2);
			// A random offset of up to 10 s keeps different emitters from flickering in step.
			randomTime = TimeSpan.FromSeconds (Random.NextDouble () * 10);
		}

		protected override void UpdateParticle (Particle particle, TimeSpan elapsed)
		{
			TimeSpan time = Timing.GameTime + randomTime;
			particle.Energy = Calc.Clamp (particle.Energy - (float)elapsed.TotalSeconds, 0, 1);

			// Averages three sine waves at 40 rad/s, 5 Hz and 1 Hz, giving a value between -1 and
			// 1.
			float flicker = (float)(Math.Sin (time.TotalSeconds * 40) +
					Math.Sin (time.TotalSeconds * 6.2831855f * 5) +
					Math.Sin (time.TotalSeconds * 6.2831855f)) / 3f;

			particle.Color = Color * (particle.Energy + flicker);
			// The position is recomputed every update, so the particle follows the entity's
			// position and height rather than drifting.
			particle.Position = Position + new Vector3D (0.1f, Renderer.EntityWorldHeight (entity) + 0.67f, 0.1f);
			// The size varies between 0.8 and 1.2 with the flicker.
			particle.Size = 1f + (flicker * 0.2f);

			if (particle.Energy <= 0) {
				particle.Dead = true;
			}
		}

		public override Particle EmitParticle ()
		{
			Particle particle = base.EmitParticle ();
			EmitInterval = TimeSpan.FromSeconds (Random.NextDouble () * 2);
			particle.Energy = ((float)Random.NextDouble () * 0.5f) + 0.5f;
			particle.Position = Position + new Vector3D (0.1f, Renderer.EntityWorldHeight (entity) + 0.67f, 0.1f);
			return particle;
		}

		public void Start ()
		{
			Engine.ParticleSystem.AddScaled (this);
			entity.AttachEmitter (this);
			EmitParticle ();
		}

		public bool AlwaysVisible {
			get;
			set;
		}

		public bool IsAttackEmitter {
			get { return isAttack; }
			set { isAttack = value; }
		}

		Vector3D IEmitter.Position {
			get { return Position; }
			set { Position = value; }
		}
	}
}
