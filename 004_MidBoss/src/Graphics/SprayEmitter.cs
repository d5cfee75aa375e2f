/*
 * Throws a one-time burst of debris particles (20 by default) from a point. Each particle gets a
 * random spin, a random upward velocity and a texture picked through SprayParticleInfo, then
 * gravity pulls it down until it fades out at height zero. The burst happens in Start. The entity
 * constructor runs Start immediately; with start set to true, the first Update runs it instead.
 */
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Entities;
using System;

namespace MidBoss.Graphics
{
	public class SprayEmitter: Emitter, IEmitter
	{
		const float multiplier = 10.0f;

		SourceTexture[] textures;
		bool start;
		bool isAttack = false;

		public SprayEmitter(IEntity entity, params SourceTexture[] textures):
			this(true, textures)
		{
			Position = Renderer.EntityToWorld(entity);
			entity.AttachEmitter(this);
			Start();
		}

		public SprayEmitter(params SourceTexture[] textures):
			this(false, textures)
		{
		}

		int debrisCount = 20;

		/// <summary>
		/// textures must hold at least one entry, because the first one is passed to the base as
		/// its texture.
		/// </summary>
		public SprayEmitter(bool start, params SourceTexture[] textures):
			base(
			Engine.ParticleSystem,
			Vector3.Zero,
			textures[0],
			BlendState.AlphaBlend)
		{
			this.textures = textures;
			this.start = start;
			EmitDuration = TimeSpan.FromTicks(1);
			EmitInterval = TimeSpan.FromSeconds(1);

			CratefishTextureIndex = -1;
		}

		public void Start()
		{
			Engine.ParticleSystem.AddScaled(this);
			// With DebrisCount at zero the loop never runs, so start stays true and Update calls
			// Start again every frame.
			for(int i = 0; i < debrisCount; i++)
			{
				EmitParticle();
				start = false;
			}
		}

		public override void Update(TimeSpan elapsed)
		{
			if(start)
			{
				Start();
			}
			base.Update(elapsed);
		}

		public override Particle EmitParticle()
		{
			var particle = base.EmitParticle();
			particle.Rotation = (float)Random.NextDouble() * MathHelper.TwoPi;
			// After the multiplier of 10, velocity x and z fall in [-2.5, 2.5) and y falls in [5,
			// 10).
			particle.Velocity = new Vector3(((float)Random.NextDouble() - 0.5f) * 0.5f, 0.5f + (float)Random.NextDouble() * 0.5f, ((float)Random.NextDouble() - 0.5f) * 0.5f) * multiplier;
			particle.Position += new Vector3D((float)Random.NextDouble() - 0.5f, Random.NextDouble() * 0.5, (float)Random.NextDouble() - 0.5f);
			// Matching LastPosition keeps the first update from reading the particle as falling.
			particle.LastPosition = particle.Position;
			particle.Tag = new SprayParticleInfo(CustomRandomizer ?? Random, textures, CratefishTextureIndex);
			return particle;
		}

		public override void RenderParticle2D(SpriteBatch batch, Particle particle, Vector3 transformed)
		{
			var info = particle.Tag as SprayParticleInfo;
			if(info == null)
				return;

			// The origin is the center of the first texture, whatever texture info.Source holds.
			batch.Draw(
				info.Source,
				new Vector2(transformed.X, transformed.Y),
				null,
				particle.Color * Alpha,
				particle.Rotation,
				new Vector2(Texture.Width / 2.0f, Texture.Height / 2.0f),
				particle.Size,
				info.Effects,
				transformed.Z);
		}

		protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
		{
			var info = particle.Tag as SprayParticleInfo;
			if(info == null)
			{
				particle.Dead = true;
				return;
			}
			// Spins at 8 radians per second in the particle's chosen direction. Gravity then
			// removes 30 units per second from the vertical speed.
			particle.Rotation += (float)elapsed.TotalSeconds * 8f * info.RotationDirection;
			particle.Velocity.Y -= 30.0f * (float)elapsed.TotalSeconds;
			// Energy follows height only while the particle falls, so it fades over the last unit
			// above zero. At Y 0.4 it is 0.4 and the particle is drawn at 40% white, and at or
			// below 0 the particle dies.
			if(particle.Position.Y < particle.LastPosition.Y)
			{
				particle.Energy = ((float)particle.Position.Y).Clamp(0.0f, 1.0f);
			}

			particle.Color = Color.White * particle.Energy;
			particle.Size = Size;

			if(particle.Energy <= 0.0f)
			{
				particle.Dead = true;
			}
		}

		public int DebrisCount { get { return debrisCount; } set { debrisCount = value; } }

		public System.Random CustomRandomizer { get; set; }

		public SourceTexture[] Textures { get { return textures; } }

		public int CratefishTextureIndex { get; set; }

		public bool AlwaysVisible { get; set; }
		public bool IsAttackEmitter { get { return isAttack; } set { isAttack = value; } }

		Vector3D IEmitter.Position { get { return base.Position; } set { base.Position = value; } }
	}
}
