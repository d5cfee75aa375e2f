using System;
using System.Collections.Generic;
using MidBoss.Entities;
using Galsavel.Framework.Xna.Particles;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework;
using Microsoft.Xna.Framework;

namespace MidBoss.Graphics
{
	/// <summary>Plays spawn animation for Conscripts.</summary>
	public class ConscriptSpawnAnimation : Animation
	{
		List<IMobile> conscripts;

		/// <summary>Creates a new instance of this class.</summary>
		/// <param name="source">The entity to add the animation to.</param>
		/// <param name="conscripts">The conscripts to spawn.</param>
		public ConscriptSpawnAnimation(IEntity source, List<IMobile> conscripts) : base(AnimationType.Scaled, source, TimeSpan.FromSeconds(0.5))
		{
			// The list is stored by reference. Start, Animate and Finish act on whatever it holds
			// when they run.
			this.conscripts = conscripts;
		}
		
		/// <summary>Starts the animation.</summary>
		public override void Start()
		{
			base.Start();
			foreach (var conscript in conscripts)
			{
				StartSummonEmitter(conscript);
				// Hidden here and faded back in by Animate.
				conscript.Alpha = 0;
			}
		}

		/// <summary>Starts the summoning emitter on a mobile.</summary>
		/// <param name="entity">The emitter's parent.</param>
		/// <returns>The started emitter.</returns>
		public static IEmitter StartSummonEmitter(IEntity entity)
		{
			var emitter = new RandomEmitter(entity, Resources.GetTexture("particle_gold_additive"), BlendState.Additive) { IsAttackEmitter = true };
			emitter.EmitDuration = TimeSpan.FromSeconds(1);
			emitter.EmitInterval = TimeSpan.Zero;
			emitter.FadeInEnergy = 0.9f;
			emitter.FadeOutEnergy = 0.8f;
			emitter.Alpha = 0.8f;
			emitter.Start();
			// A burst of 20 particles at once, on top of the timed emission over EmitDuration.
			for (int i = 0; i < 20; i++)
				emitter.EmitParticle();
			return emitter;
		}
		
		public override void Animate(TimeSpan elapsed)
		{
			base.Animate(elapsed);

			// Alpha ramps from 0 to 1 over the 0.5 s duration; at 0.25 s it is 0.5.
			float dt = (float)Calc.Clamp(time.Divide(Duration), 0, 1);
			foreach (var conscript in conscripts)
				conscript.Alpha = dt;
		}

		public override void Finish()
		{
			base.Finish();

			// The last frame can stop short of the full duration, so alpha is set to exactly 1.
			foreach (var conscript in conscripts)
				conscript.Alpha = 1;
		}
	}
}
