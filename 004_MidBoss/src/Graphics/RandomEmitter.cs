using System;
using System.Linq;
using Galsavel.Framework.Xna.Particles;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Galsavel.Framework;
using MidBoss.Entities;

namespace MidBoss.Graphics
{
	/// <summary>An emitter that emits random particles from its position.</summary>
	public class RandomEmitter : Emitter, IEmitter
	{
		private IEntity entity;
		private bool isAttack;

		/// <summary>Whether to rotate the particles; true by default.</summary>
		public bool Rotate { get; set; }
		/// <summary>The horizontal and vertical padding from the entity; 0 by default.</summary>
		public Vector2 Padding { get; set; }
		/// <summary>The minimum size of emitted particles; 1 by default.</summary>
		public float SizeRandomMin { get; set; }
		/// <summary>The maximum size of emitted particles; 1 by default.</summary>
		public float SizeRandomMax { get; set; }
		/// <summary>The rotation speed; 1 by default.</summary>
		public float RotationSpeed { get; set; }
		/// <summary>The speed of the particle lifetime; 1 by default.</summary>
		public float EnergySpeed { get; set; }
		/// <summary>Whether the amotn of particles emitted will be reduced.</summary>
		public bool RandomizedEmit { get; set; }
		/// <summary>The moment when fading in starts (0-1).</summary>
		public float FadeInEnergy { get; set; }
		/// <summary>The moment when fading out starts (0-1).</summary>
		public float FadeOutEnergy { get; set; }

		/// <summary>
		/// A null texture or blend falls back to the squiggle texture and alpha blending.
		/// </summary>
		public RandomEmitter(IEntity entity, SourceTexture texture = null, BlendState blend = null) : base(Engine.ParticleSystem, Renderer.EntityToWorld(entity), texture ?? Resources.GetTexture("particle_squiggle"), blend ?? BlendState.AlphaBlend)
		{
			EmitInterval = TimeSpan.FromSeconds(0.4);
			this.entity = entity;
			Rotate = true;
			Padding = Vector2.Zero;
			SizeRandomMax = 1;
			SizeRandomMin = 1;
			RotationSpeed = 1;
			EnergySpeed = 1;
			FadeOutEnergy = 0.2f;
			FadeInEnergy = 0.3f;
		}

		protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
		{
			// Energy drops by EnergySpeed per second and is clamped to 0–1. From 1 at the default
			// speed, a particle lasts one second.
			particle.Energy = Calc.Clamp(particle.Energy - (float)elapsed.TotalSeconds * EnergySpeed, 0, 1);
			if (Rotate)
				particle.Rotation += (float)elapsed.TotalSeconds * MathHelper.TwoPi * RotationSpeed;
			// Below FadeOutEnergy the particle fades out toward 0. Above FadeInEnergy it fades in,
			// from 0 at energy 1 to full at FadeInEnergy. With the defaults, energy 0.65 gives
			// half alpha. The fade-out test wins when the two ranges overlap.
			if (particle.Energy <= FadeOutEnergy)
				particle.Color = Color * Calc.Lerp(0, 1, Calc.Clamp(particle.Energy / FadeOutEnergy, 0, 1)) * Alpha;
			else if (particle.Energy >= FadeInEnergy)
				particle.Color = Color * Calc.Lerp(1, 0, Calc.Clamp((particle.Energy - FadeInEnergy) / (1 - FadeInEnergy), 0, 1)) * Alpha;
			else
				particle.Color = Color * Alpha;
			if (particle.Energy <= 0)
				particle.Dead = true;
		}

		public override Particle EmitParticle()
		{
			var particle = base.EmitParticle();
			// Keeps about 40% of particles. Start emits 2.5 times as often to match, so 0.4 × 2.5
			// keeps the average rate while spacing particles unevenly.
			if (RandomizedEmit)
				particle.Dead = Random.NextDouble() >= 0.4;
			// Trying the same thing that the rendering function does.
			var other = entity != null && entity.Sprite != null && entity.Sprite.Portrait != null ?
				new Microsoft.Xna.Framework.Vector2(((float)Random.NextDouble() - 0.5f) * (entity.Sprite.Portrait.Width + Padding.X * 2), (float)Random.NextDouble() * (entity.Sprite.Portrait.Height + Padding.Y))
				: new Vector2(((float)Random.NextDouble() - 0.5f) * 32, (float)Random.NextDouble() * 32);
			// The pixel offset spans the portrait width centred on the entity and 0 to its height
			// plus Padding.Y, or 32×32 without a portrait. Screen X is split with opposite signs
			// into world X and Z, each divided by the tile size and √2.
			var randomPos = new Vector3D(other.X / Engine.TileWidth / (float)Math.Sqrt(2) + 0.25f,
				other.Y / (Engine.TileHeight) / (float)Math.Sqrt(2),
				(float)(-other.X / Engine.TileWidth / (float)Math.Sqrt(2) + 0.25f));

			particle.Position += randomPos;
			if (Rotate)
				particle.Rotation = (float)Random.NextDouble() * MathHelper.TwoPi;
			if (SizeRandomMin == SizeRandomMax)
				particle.Size = Size * SizeRandomMax;
			else
				particle.Size = Size * (((float)Random.NextDouble()) * (SizeRandomMax - SizeRandomMin) + SizeRandomMin);
			// New particles start fully transparent, and UpdateParticle sets their colour on the
			// first update.
			particle.Color = Color * 0;
			return particle;
		}

		/// <summary>Starts emitting.</summary>
		public virtual void Start()
		{
			// Requires a non-null entity, whereas EmitParticle tolerates a null one.
			Engine.ParticleSystem.AddScaled(this);
			entity.AttachEmitter(this);
			RandomizeEmitInterval();
			if (RandomizedEmit)
				EmitInterval = EmitInterval.Divide(2.5);
		}


		/// <summary>The parent entity.</summary>
		public IEntity Entity { get { return entity; } }

		/// <summary>In Spawnable mode, determines whether this emitter is visible.</summary>
		public bool AlwaysVisible { get; set; }

		/// <summary>True if this emitter is attacking; false by default.</summary>
		public bool IsAttackEmitter
		{
			get { return isAttack; }
			set { isAttack = value; }
		}

		Vector3D IEmitter.Position // Yeah, so... since certain stupid properties in the base class are hiding with the "new" keyword, I had to do this.
		{
			get { return base.Position; }
			set { base.Position = value; }
		}
	}

	/// <summary>An accent emitter variant that fakes the blind effect by being all around the head.</summary>
	public class BlindEmitter : RandomEmitter
	{
		/// <summary>The size of the area around the head to emit from horizontally.</summary>
		public float FaceRadius = 10;

		/// <summary>
		/// Replaces the base 0.4 s interval with 0.06 s and limits fade-in to the top 5% of energy.
		/// </summary>
		public BlindEmitter(IEntity entity) : base(entity, Resources.GetTexture("particle_smoke"), BlendState.AlphaBlend)
		{
			Color = Color.Purple.Mix(Color.Black, 0.5f);
			SizeRandomMin = 0.4f;
			SizeRandomMax = 0.7f;
			Alpha = 0.67f;
			RotationSpeed = 0.4f;
			EmitInterval = TimeSpan.FromSeconds(0.06);
			EnergySpeed = 0.8f;
			FadeInEnergy = 0.95f;
			FadeOutEnergy = 0.8f;
		}

		protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
		{
			base.UpdateParticle(particle, elapsed);
			// Velocity Y grows by 0.75 each second, so particles speed up along Y as they age.
			particle.Velocity.Y += (float)elapsed.TotalSeconds * 0.75f;
		}
		
		public override Particle EmitParticle()
		{
			var particle = base.EmitParticle();
			// Discards the base class's random offset and starts again from the emitter position.
			particle.Position = Position;

			// The mouth offset is shifted half a tile in Y, mirrored with the sprite, then
			// jittered by a random vector scaled by FaceRadius pixels before the same isometric
			// conversion.
			var mouthOffset = VomitEmitter.GetMouthOffset(Entity, true);
			mouthOffset.Y += Engine.TileHeight / 2;
			if (Entity != null && Entity.Sprite != null && Entity.Sprite.Mirrored)
				mouthOffset.X = -mouthOffset.X;
			var randomPointAroundPortrait = Galsavel.Framework.Xna.RandomVector.Vector2(Random) * FaceRadius;
			mouthOffset = new Point(mouthOffset.X + randomPointAroundPortrait.X.Round(), mouthOffset.Y + randomPointAroundPortrait.Y.Round());
			Vector3D mouthPosition = new Vector3D((float)mouthOffset.X / Engine.TileWidth / (float)Math.Sqrt(2) + 0.05f,
				(float)mouthOffset.Y / Engine.TileHeight / (float)Math.Sqrt(2),
				(float)(-mouthOffset.X) / Engine.TileWidth / (float)Math.Sqrt(2) + 0.05f);

			particle.Position += mouthPosition;

			return particle;
		}
	}
}
