/*
 * Draws one weapon-swipe sprite that plays through an animated texture at a hit point, turned
 * along the attack direction. Each update renders the current frame at the particle's rotation
 * into a private square render target. RenderParticle2D then draws that target into the scene,
 * squashed by Scale2D and pulled back along the direction. Start adds the emitter and emits its
 * single particle. Once the animation's duration has passed, UpdateParticle kills the particle,
 * marks the emitter done and disposes the target and batch. Subclasses supply impact effects
 * through CreateHitSparkEmitters.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;
using Galsavel.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.IO;
using Galsavel.Framework.Collections;
using Galsavel.Framework.Easing;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Galsavel.Framework.Xna.Particles;
using MidBoss.Entities;
using MidBoss.Graphics.Sprites;

namespace MidBoss.Graphics
{
	public class WeaponTrailEmitter : Emitter, IWeaponEmitter
	{
		public const float DefaultDirectionMaxY = 0.1f;

		protected Vector3 direction;
		bool isAttack;

		public bool ShowWeaponTrail { get; set; }

		/// <summary>
		/// Aims from the middle of the source to the middle of the target using display positions.
		/// If both horizontal components of the unit result are under 0.1, the aim is nearly
		/// vertical, and it switches to logical positions instead.
		/// </summary>
		static Vector3 DirectionFromSourceTarget(IEntity source, IEntity target)
		{
			Vector3 dir = new Vector3(
				target.DisplayPosition.X,
				Renderer.EntityWorldHeight(target) * 0.5f,
				target.DisplayPosition.Y) - new Vector3(
				source.DisplayPosition.X,
				Renderer.EntityWorldHeight(source) * 0.5f,
				source.DisplayPosition.Y);

			Vector3 norm = dir;
			norm.Normalize();
			if (Math.Abs(norm.X) < DefaultDirectionMaxY && Math.Abs(norm.Z) < DefaultDirectionMaxY)
			{
				dir = new Vector3(
					(float)target.Position.X,
					Renderer.EntityWorldHeight(target) * 0.5f,
					(float)target.Position.Y) - new Vector3(
					(float)source.Position.X,
					Renderer.EntityWorldHeight(source) * 0.5f,
					(float)source.Position.Y);
			}

			return dir;
		}

		public WeaponTrailEmitter(IEntity source, IEntity target, AnimatedTexture texture,
			float directionMaxY = DefaultDirectionMaxY)
			: this(
				Renderer.EntityToWorld(target) + new Vector3D(
					0,
					Renderer.EntityWorldHeight(target) * 0.5,
					0),
				DirectionFromSourceTarget(source, target),
				texture,
				directionMaxY)
		{ }

		public WeaponTrailEmitter(IEntity target, Vector3 direction, AnimatedTexture texture,
			float directionMaxY = DefaultDirectionMaxY)
			: this (
				Renderer.EntityToWorld(target) + new Vector3D(
					0,
					Renderer.EntityWorldHeight(target) * 0.5,
					0),
				direction,
				texture,
				directionMaxY)
		{ }

		public WeaponTrailEmitter(Vector3D position, Vector3 direction, AnimatedTexture texture,
			float directionMaxY = DefaultDirectionMaxY)
			: base(Engine.ParticleSystem,
				position,
				texture.Frame,
				BlendState.AlphaBlend,
				1)
		{
			ShowWeaponTrail = true;

			// A zero direction becomes straight up before clamping.
			if (direction != Vector3.Zero)
				direction.Normalize();
			else
				direction = Vector3.UnitY;

			// The limit applies before the final Normalize, so Y can end above it. For example,
			// (0.6, 0.8, 0) clamps to (0.6, 0.1, 0) and normalizes to about (0.986, 0.164, 0).
			direction.Y = Calc.Clamp(direction.Y, -directionMaxY, directionMaxY);
			direction.Normalize();
			
			this.direction = direction;

			frames = texture.Clone();

			Scale2D = new Vector2(1, 0.5f);
			DistanceScalar = 0.3f;

			int maxDim = Math.Max(Texture.Width, Texture.Height);
			// The side is the frame's diagonal, so a frame turned to any angle fits. For example,
			// a 64-pixel frame gives a 91-pixel target.
			int dim = Calc.Ceiling(maxDim * Math.Sqrt(2));
			target = new RenderTarget2D(
				Engine.Renderer.GraphicsDevice,
				dim, dim, false, SurfaceFormat.Color, DepthFormat.None, 0,
				RenderTargetUsage.PreserveContents);

			batch = new SpriteBatch(target.GraphicsDevice);

			opacityEase = new SineEase(EaseMode.In);
			this.directionMaxY = directionMaxY;
		}

		AnimatedTexture frames;
		TimeSpan time;

		RenderTarget2D target;
		SpriteBatch batch;
		Particle particle;

		EasingFormula opacityEase;
		float directionMaxY;

		public override void RenderParticle2D(SpriteBatch batch, Particle particle, Vector3 transformed)
		{
			// Subtracting the screen position of the origin leaves only the on-screen offset of
			// the scaled direction. The sprite is drawn shifted back by that offset.
			var tDir = Engine.Renderer.WorldToScreen(direction * DistanceScalar) - Engine.Renderer.WorldToScreen(Vector3.Zero);

			int width = Calc.Floor(target.Width * Scale2D.X);
			int height = Calc.Floor(target.Height * Scale2D.Y);

			int x = Calc.Floor(transformed.X - tDir.X);
			// The sprite is raised by HeightOffset, then lowered by up to twice that as the sine
			// of the rotation turns positive. For example, with HeightOffset 24 at rotation π/2
			// the net shift is 24 down.
			int y = Calc.Floor(transformed.Y - tDir.Y - HeightOffset +
				Math.Max(0, Math.Sin(particle.Rotation) * HeightOffset * 2));

			batch.Draw(target, new Rectangle(x, y, width, height), null, particle.Color, 0,
				new Vector2(target.Width / 2, target.Height / 2),
				SpriteEffects.None, transformed.Z);
		}

		public override void Update(TimeSpan elapsed)
		{
			if (Count > 0)
			{
				// A zero time means the first update with a live particle, so frame playback
				// restarts here.
				if (time == TimeSpan.Zero)
					frames.Reset();

				time += elapsed;
			}

			base.Update(elapsed);

			if (Count > 0 && particle != null)
			{
				var gd = Engine.Renderer.GraphicsDevice;
				using (gd.ChangeState())
				{
					gd.SetRenderTarget(target);
					gd.Clear(Color.Transparent);

					float rotation = particle.Rotation;
					SpriteEffects effects = SpriteEffects.None;
					// Rotations from -3π/2 to -π/2 face left. Bringing them into -π/2..π/2 with a
					// vertical flip keeps the blade from drawing upside down; -π, for example,
					// becomes 0 flipped.
					if (rotation < -Math.PI / 2 && rotation >= -3 * Math.PI / 2)
					{
						rotation = Calc.Wrap(rotation, -(float)Math.PI / 2, (float)Math.PI / 2);
						effects = SpriteEffects.FlipVertically;
					}

					batch.Begin();
					batch.Draw(frames.Frame, new Vector2(
							target.Width / 2,
							target.Height / 2), null, Color.White,
							rotation, new Vector2(frames.Frame.Width / 2, frames.Frame.Height / 2),
							particle.Size, effects, 0);
					batch.End();
				}
			}
		}

		protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
		{
			// Opacity follows a sine ease-in over the texture's duration, reaching zero when the
			// animation ends.
			double opacityTime = Calc.Clamp(time.Divide(frames.Duration), 0d, 1d);
			particle.Color = Color.White * (1f - opacityEase.EaseF(opacityTime));

			if (time > frames.Duration)
			{
				particle.Dead = true;
				Done = true;

				// Disposal failures are ignored, and the fields are nulled either way.
				try { target.Dispose(); }
				catch { }
				target = null;

				try { batch.Dispose(); }
				catch { }
				batch = null;
			}
		}

		public override Particle EmitParticle()
		{
			frames.Reset();
			Particle particle = base.EmitParticle();
			// Uses the same angle formula as GetHitSparkRotation with no extra turn.
			particle.Rotation = Engine.Renderer.OrientParticle(direction) - (float)Math.PI * 0.75f;
			particle.Position += new Vector3D(0.1f, 0, 0.1f);
			// Keeps the single particle that Update renders into the target.
			this.particle = particle;
			return particle;
		}
		
		public void Start()
		{
			// A hidden trail is never added to the particle system and is marked done at once.
			if (ShowWeaponTrail)
			{
				Engine.ParticleSystem.AddScaled(this);
				EmitParticle();
			}
			else
				this.Done = true;
		}

		public virtual IEnumerable<IEmitter> CreateHitSparkEmitters()
		{
			yield break;
		}

		public float HeightOffset { get; set; }

		public Vector2 Scale2D { get; set; }

		public float DistanceScalar { get; set; }

		public bool CriticalHit { get; set; }

		public Vector3 Direction
		{
			get { return direction; }
			set
			{
				// Normalizes and clamps with the same rules as the constructor, using the stored
				// limit.
				if (value != Vector3.Zero)
					value.Normalize();
				else
					value = Vector3.UnitY;

				value.Y = Calc.Clamp(value.Y, -directionMaxY, directionMaxY);
				value.Normalize();

				direction = value;
			}
		}

		/// <summary>
		/// Turns the horizontal direction by extraRotation and converts it to a particle angle.
		/// When scale is set, it squashes that angle's unit vector by customScalar or Scale2D and
		/// reads the angle back. For example, 45° squashed by (1, 0.5) gives about 26.6°.
		/// </summary>
		public float GetHitSparkRotation(float extraRotation = 0, bool scale = false, Vector2? customScalar = null)
		{
			Vector2 dir2d = new Vector2(direction.X, direction.Z);
			dir2d = Vector2Extensions.Rotate(dir2d, extraRotation);
			Vector3 dir3d = new Vector3(dir2d.X, direction.Y, dir2d.Y);

			float rotation = Engine.Renderer.OrientParticle(dir3d) - (float)Math.PI * 0.75f;
			Vector2 scalar = new Vector2(
				(float)Math.Cos(rotation),
				(float)Math.Sin(rotation));

			if (scale)
				scalar *= customScalar ?? Scale2D;

			return scalar.GetRotation();
		}

		public HitSparkType HitSparkType { get; set; }

		public bool AlwaysVisible { get; set; }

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
