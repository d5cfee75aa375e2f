/*
 * Emits a stream of acid particles along a sine arc from an entity to a target point. Time only
 * advances after Start. Each emitted particle is placed at the fraction of the path given by
 * elapsed time over the computed duration, and Done is set once that fraction reaches 1. When
 * drawn, each particle is pulled from the entity's mouth toward its path position. The newest
 * particle is drawn twice to thicken the leading end.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework;
using MidBoss.Entities;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
namespace MidBoss.Graphics
{
	public class AcidRefluxEmitter : Emitter, IEmitter
	{
		TimeSpan duration;
		Vector3D target;
		Particle latest;
		TimeSpan time;
		bool started;
		double height;
		IEntity entity;
		
		public float Speed { get; set; }
		bool isAttack = true;
		
		public AcidRefluxEmitter(IEntity entity, Vector3D target)
			: base(Engine.ParticleSystem, Renderer.EntityToWorld(entity), Resources.GetTexture("particle_vomit"),
			       BlendState.Additive)
		{
			this.target = target;
			this.entity = entity;
			EmitInterval = TimeSpan.FromSeconds(0.03);
			Speed = 3;
			
			// The path length sets both the travel time and the arc height.
			double tLength = (target - Position).Length ();
			
			// Travel time is the distance (at least 1) divided by Speed and
			// Engine.AttackAnimSpeed. A 3-unit path at Speed 3 and an AttackAnimSpeed of 1 takes 1
			// s. Speed is read only here, so later changes do not affect duration.
			duration = TimeSpan.FromSeconds(Math.Max(1, tLength) / Speed / Engine.AttackAnimSpeed);
			height = tLength;
		}
		
		public override void Update(TimeSpan elapsed)
		{
			if (started)
				time += elapsed;
			base.Update(elapsed);
		}
		
		public override void RenderParticle2D(SpriteBatch batch, Particle particle, Vector3 transformed)
		{
			float proportion = (float)particle.Tag;
			// The mouth offset fades to zero as Tag approaches 1, so early particles leave from
			// the mouth and later ones sit on the path itself.
			var offset = VomitEmitter.GetMouthOffset(entity, true);
			offset.Y = -offset.Y;
			// A mirrored sprite has its mouth on the other side, so the X offset flips.
			if (entity != null && entity.Sprite != null && entity.Sprite.Mirrored)
				offset.X = -offset.X;
			transformed +=
				new Vector3(
					MathHelper.Lerp(offset.X, 0, proportion),
					MathHelper.Lerp(offset.Y, 0, proportion),
				0);
			base.RenderParticle2D(batch, particle, transformed);
			// Size and Color are recomputed from Energy in UpdateParticle, so the enlarged, dimmer
			// second draw of the latest particle only lasts until the next update.
			if (particle == latest) {
				particle.Rotation = -particle.Rotation;
				particle.Size *= 1.25f;
				particle.Color *= 0.5f;
				base.RenderParticle2D(batch, particle, transformed);
			}
		}
		
		protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
		{
			particle.Energy = (particle.Energy - (float)elapsed.TotalSeconds * 1.5f).Clamp(0, 1);
			// Hash parity picks the spin direction, so neighbouring particles rotate opposite ways
			// at 10 rad/s.
			particle.Rotation = (particle.Rotation + (particle.GetHashCode() % 2 == 1 ? 1 : -1) *
			                       (float)elapsed.TotalSeconds * 10).Wrap(6.2831855f);
			particle.Size = particle.Energy * Size;
			particle.Color = Color * Alpha * particle.Energy;
			// Downward velocity grows as energy fades, so particles sag and drip after being
			// placed.
			particle.Velocity = Vector3.Down * (1 - particle.Energy);
			if (particle.Energy <= 0)
				particle.Dead = true;
		}
		
		public override Particle EmitParticle()
		{
			Particle particle = base.EmitParticle();
			particle.Rotation = (float)Random.NextDouble() * 6.2831855f;
			// The fraction is clamped, so once time passes duration every new particle lands on
			// the target.
			float proportion = (float)Galsavel.Framework.Calc.Clamp(time.Divide(duration), 0, 1);
			particle.Position = Vector3D.Lerp(Position, target, proportion);
			// The arc peaks at the midpoint. At a fraction of 0.5 the particle is raised by the
			// full path length.
			particle.Position.Y += Math.Sin(proportion * Math.PI) * height;
			particle.Position += new Vector3D(0.05f, 0, 0.05f);
			particle.Tag = proportion;
			if (proportion >= 1)
				Done = true;
			latest = particle;
			return particle;
		}
		
		public void Start()
		{
			started = true;
			Engine.ParticleSystem.AddScaled(this);
		}
		
		public Vector3D Target { get { return target; } }
		
		public bool AlwaysVisible { get; set; }
		
		public bool IsAttackEmitter
		{
			get { return isAttack; }
			set { isAttack = value; }
		}
		
		Vector3D IEmitter.Position { get { return Position; } set { Position = value; } }
	}
}
