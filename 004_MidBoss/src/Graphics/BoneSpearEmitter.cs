using System;
using System.Linq;
using Galsavel.Framework.Xna.Particles;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Easing;
using Galsavel.Framework;
using MidBoss.Entities;
using MidBoss.Combat;
using Galsavel.Framework.Xna.Audio;
using Microsoft.Xna.Framework;

namespace MidBoss.Graphics
{
	/// <summary>A bone emitter that passes out particles towards a certain direction.</summary>
	public class BoneSpearEmitter : Emitter, IEmitter
	{
		/// <summary>The attacking entity.</summary>
		public readonly IEntity Source;
		/// <summary>The target of the bone spear.</summary>
		public readonly IEntity Target;

		/// <summary>The tip of the spear.</summary>
		BoneSegment tip;
		/// <summary>Moving duration.</summary>
		TimeSpan duration;
		/// <summary>How long this emitter has been moving.</summary>
		TimeSpan moveElapsed;
		/// <summary>Atack stage.</summary>
		int stage;
		/// <summary>Whether the hit emitters have been created yet.</summary>
		bool hitEmitterCreated;
		/// <summary>Whether this attack hit.</summary>
		bool wasHit;
		/// <summary>Whether this is an attack emitter.</summary>
		bool isAttack = true;

		/// <summary>Called when all of the pre-attack has finished.</summary>
		public Action OnFinishPreAttack;

		/// <summary>The speed of the spear's tip.</summary>
		float speed = 12;
		/// <summary>The spacing between bone particles.</summary>
		float len = 0.2f;
		/// <summary>The spacing between rendered bones.</summary>
		float tipLen = 0.25f;
		/// <summary>The easing formula of the spear.</summary>
		EasingFormula spearEase = new ExponentialEase(8, EaseMode.In);
		/// <summary>The easing used by the retracting tip.</summary>
		EasingFormula retractEase = new SineEase(EaseMode.In);

		/// <summary>Creates a new instance of this class.</summary>
		/// <param name="wasHit">Whether it hit.</param>
		/// <param name="source">The source of the spear.</param>
		/// <param name="target">The target.</param>
		public BoneSpearEmitter(bool wasHit, IEntity source, IEntity target) : base(Engine.ParticleSystem, Renderer.EntityToWorld(source), Resources.GetTexture("particle_bone"), BlendState.AlphaBlend)
		{
			this.Source = source;
			this.Target = target;
			this.wasHit = wasHit;
		}

		public override void RenderParticle2D(SpriteBatch batch, Particle particle, Microsoft.Xna.Framework.Vector3 transformed)
		{
			if (particle == tip.Particle)
			{
				var tex = Resources.GetTexture("particle_bone_spear");
				batch.Draw(tex, new Microsoft.Xna.Framework.Vector2(transformed.X, transformed.Y), sourceRectangle: null, color: particle.Color, rotation: particle.Rotation, origin: new Microsoft.Xna.Framework.Vector2(tex.Width / 2f, tex.Height / 2f), scale: particle.Size, effects: SpriteEffects.None, layerDepth: transformed.Z);
				return;
			}
			base.RenderParticle2D(batch, particle, transformed);
		}

		public override void Update(TimeSpan elapsed)
		{
			if (Count > 0)
				moveElapsed += elapsed;
			base.Update(elapsed);
		}

		protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
		{
			if (particle != tip.Particle)
				return;

			if (stage == 0)
				UpdateStage1(particle, elapsed);
			else if (stage == 1)
			{
				CreateHitEmitters();
				if (moveElapsed >= TimeSpan.FromSeconds(0.3 / Engine.AttackAnimSpeed))
				{
					stage = 2;
					moveElapsed = TimeSpan.Zero;
					CreateYankEmitters();
					if (OnFinishPreAttack != null)
						OnFinishPreAttack();
				}
			}
			else
				UpdateStage2(particle, elapsed);
		}

		private void UpdateStage2(Particle particle, TimeSpan elapsed)
		{
			var seg = tip;
			EasingFormula ease = retractEase;
			double dt = Calc.Clamp(moveElapsed.Divide(duration.Multiply(2)) + ease.EaseF((float)Calc.Clamp(moveElapsed.Divide(duration.Divide(3)), 0, 1)) * 0.15, 0, 1);

			var s = Renderer.PositionToWorld(Source.DisplayPosition);
			s.Y += Renderer.EntityWorldHeight(Source) * 0.5;
			var t = Renderer.PositionToWorld(Target.DisplayPosition);
			t.Y += Renderer.EntityWorldHeight(Target) * 0.5;
			
			var dir = (Microsoft.Xna.Framework.Vector3)(t - s);
			if (dir.Length() != 0)
				dir.Normalize();

			var ldir = new Vector2D(t.X, t.Z) - new Vector2D(s.X, s.Z);
			
			while (seg != null)
			{
				particle = seg.Particle;
				var orig = particle.Position;
				if (seg == tip)
					particle.Position = Vector3D.Lerp(t, s, ease.EaseF(dt));
				else
					particle.Position = seg.Prev.Particle.Position - (Vector3D)(dir * (seg.Prev != null && seg.Prev.IsTip ? tipLen : len));

				float D = (float)Calc.Clamp(((new Vector2D(particle.Position.X, particle.Position.Z)) - new Vector2D(s.X, s.Z)).Length() / ldir.Length(), 0, 1);
				if (seg != tip)
					particle.Position.Y = Calc.Lerp(s.Y, t.Y, (float)D);
				double R = Math.Sin((1 - D) * MathHelper.Pi * 2) * D * Calc.Clamp(dt * 8, 0, 1) * (Math.Min(1.5, ldir.Length()) / 1.5);
				particle.Position.Y += (float)R;

				particle.Color = Microsoft.Xna.Framework.Color.White * (1 - (float)dt);
				if (seg.IsTip)
					particle.Rotation = Calc.Wrap(Engine.Renderer.OrientParticle((Microsoft.Xna.Framework.Vector3)(orig - particle.Position), particle.Rotation) - MathHelper.PiOver4 * 3, MathHelper.Pi * 2);
				else
					particle.Rotation = Calc.Wrap(Engine.Renderer.OrientParticle((Microsoft.Xna.Framework.Vector3)(seg.Prev.Particle.Position - particle.Position), particle.Rotation) - MathHelper.PiOver4 * 3, MathHelper.Pi * 2);

				bool past = (t - particle.Position).Length() >= (t - s).Length();
				if (dt >= 1 || past)
					particle.Dead = true;

				seg = seg.Next;
			}
			if (dt >= 1)
			{
				Done = true;
			}
		}

		private void UpdateStage1(Particle particle, TimeSpan elapsed)
		{
			var seg = tip;
			int count = 0;
			float t = spearEase.EaseF((float)Calc.Clamp(moveElapsed.Divide(duration), 0, 1));

			var s = Renderer.PositionToWorld(Source.DisplayPosition);
			s.Y += Renderer.EntityWorldHeight(Source) * 0.5;
			var a = Renderer.PositionToWorld(Target.DisplayPosition);
			a.Y += Renderer.EntityWorldHeight(Target) * 0.5;

			var dir = (Microsoft.Xna.Framework.Vector3)(a - s);
			if (dir.Length() != 0)
				dir.Normalize();

			while (seg != null)
			{
				particle = seg.Particle;
				if (seg == tip)
					particle.Position = Vector3D.Lerp(s, a, t);
				else
					particle.Position = seg.Prev.Particle.Position - (Vector3D)(dir * (seg.Prev != null && seg.Prev.IsTip ? tipLen : len));
				particle.Rotation = Calc.Wrap(Engine.Renderer.OrientParticle(dir, particle.Rotation) - MathHelper.PiOver4 * 3, MathHelper.Pi * 2);

				var delta = particle.Position - s;
				bool past = (a - particle.Position).Length() >= (a - s).Length();
				if (!past && count < 300 && seg.IsTail)
					if (dir.Length() != 0 && delta.Length() > (seg.IsTip ? tipLen : len))
						EmitParticle();
				seg = seg.Next;
				count++;
			}

			// Dirty fix to make sure it registers the hit from the ground.
			if ((a - tip.Particle.Position).Length() < tipLen / 2)
				CreateHitEmitters();

			if (t >= 1)
			{
				stage = 1;
				moveElapsed = TimeSpan.Zero;
			}
		}

		/// <summary>Creates emitters for when the spear hits its target.</summary>
		private void CreateHitEmitters()
		{
			if (hitEmitterCreated)
				return;
			if (wasHit)
			{
				var stab = new StabWeaponEmitter(Source, Target) { HitSparkType = HitSparkType.Bladed };
				if (wasHit)
				{
					foreach (var emitter in stab.CreateHitSparkEmitters())
						emitter.Start();
					Hitstop.Stop(HitstopStyle.Default.OnDamage);
				}

				var se = Resources.GetSound("sound_bladedhit");
				if (se != null)
					se.Play();
			}
			else
			{
				var se = Resources.GetSound("sound_miss");
				if (se != null)
					se.Play();
			}
			hitEmitterCreated = true;
		}

		/// <summary>Creates emitters for when the spear yanks back and that yanking hits.</summary>
		private void CreateYankEmitters()
		{
			if (!wasHit)
				return;
			var stab = new StabWeaponEmitter(Source, Target) { HitSparkType = HitSparkType.Bladed };
			foreach (var emitter in stab.CreateHitSparkEmitters())
				emitter.Start();
			stab = new StabWeaponEmitter(Source, Target) { HitSparkType = HitSparkType.Blunt };
			foreach (var emitter in stab.CreateHitSparkEmitters())
				emitter.Start();
			Hitstop.Stop((HitstopStyle.Default.OnCritical + HitstopStyle.Default.OnDamage) / 2);

			var se = Resources.GetSound("sound_bladedhit");
			if (se != null)
				se.Play();
		}

		public override Particle EmitParticle()
		{
			Particle part = base.EmitParticle();
			BoneSegment seg = new BoneSegment(part);
			BoneSegment last = GetTail();
			if (last != null)
			{
				last.Next = seg;
				seg.Prev = last;
			}
			else
				tip = seg;
			part.Position.Y += Renderer.EntityWorldHeight(Source) * 0.5f;

			return part;
		}

		/// <summary>Starts emitting bone particles.</summary>
		public void Start()
		{
			Engine.ParticleSystem.AddScaled(this);
			Source.AttachEmitter(this);
			EmitParticle();

			duration = TimeSpan.FromSeconds((Target.DisplayPosition - Source.DisplayPosition).Length() / speed / Engine.AttackAnimSpeed);
		}

		/// <summary>Gets the last segment of the tail.</summary>
		/// <returns>The last segment of the tail.</returns>
		private BoneSegment GetTail()
		{
			BoneSegment seg = tip;
			while (seg != null && seg.Next != null)
				seg = seg.Next;
			return seg;
		}

		/// <summary>In Spawnable mode, determines whether this emitter is visible.</summary>
		public bool AlwaysVisible
		{
			get;
			set;
		}

		/// <summary>True if this emitter is attacking; true by default.</summary>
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
		
		/// <summary>A bone segment.</summary>
		class BoneSegment
		{
			/// <summary>The attached particle.</summary>
			public readonly Particle Particle;
			/// <summary>The previous segment.</summary>
			public BoneSegment Prev;
			/// <summary>The next segment.</summary>
			public BoneSegment Next;

			/// <summary>Creates a new instance of this class.</summary>
			public BoneSegment(Particle particle)
			{
				Particle = particle;
			}

			/// <summary>Whether this is the tip.</summary>
			public bool IsTip { get { return Prev == null; } }

			/// <summary>Whether this is the tail.</summary>
			public bool IsTail { get { return Next == null; } }
		}

	}
}
