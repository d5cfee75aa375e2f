/*
 * Plays a creature's acid-spit attack. The parent tilts forward for 0.2 s, then eases back while
 * an AcidRefluxEmitter carries a stream of particles in an arc to the target tile. When the
 * animation finishes, a splat sound plays and an AcidExploEmitter bursts at the stream's target.
 * The animation only counts as ended once the stream emitter reports Done, or once it is
 * cancelled.
 */
using System;
using Galsavel;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using MidBoss.Combat;
using MidBoss.Entities;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace MidBoss.Graphics
{
	public class AcidRefluxAnimation : Animation
	{	
		AcidRefluxEmitter emitter;
		Point target;
		TimeSpan rotTime = TimeSpan.FromSeconds(0.2);
		EasingFormula rotEase = new SineEase();
		EasingFormula rotBackEase = new SineEase(EaseMode.Out);
		
		public float Pitch;
		public float EmitterScale = 1;
		
		public AcidRefluxAnimation(IEntity source, Point target)
			: base(AnimationType.Attack, source, TimeSpan.Zero)
		{
			this.target = target;
		}
		
		public override void Start()
		{
			base.Start();
		}
		
		public override void Animate(TimeSpan elapsed)
		{
			base.Animate(elapsed);
			// The emitter is created lazily on the first frame past rotTime. The null check keeps
			// it to one instance.
			if (time >= rotTime)
			{
				if (emitter == null)
					StartEmitter();
				
				// The back-swing spans 1.5 × rotTime = 0.3 s. At time 0.35 s the progress is 0.15
				// / 0.3 = 0.5 before easing.
				Parent.Rotation = MathHelper.Lerp(0.2f, 0, rotBackEase.EaseF(Calc.Clamp(
					(float)(time - rotTime).Divide(rotTime.Multiply(1.5)), 0, 1)));
				return;
			}
			
			if (time < rotTime)
				Parent.Rotation = MathHelper.Lerp(0, 0.2f, rotEase.EaseF(Calc.Clamp(
					(float)time.Divide(rotTime), 0, 1)));
		}
		
		void StartEmitter()
		{
			if (!cancelled)
			{
				var blurp = Resources.GetSound("sound_blurp");
				if (blurp != null)
					blurp.Play(1, 0, Pitch);
				// The +0.5 offsets aim at the centre of the target tile.
				emitter = new AcidRefluxEmitter(Parent, new Vector3D(target.X + 0.5, 0, target.Y + 0.5));
				emitter.Size *= EmitterScale;
				emitter.Start();
			}
		}
		
		public override void Finish()
		{
			base.Finish();
			if (!cancelled)
			{
				var splat = Resources.GetSound("sound_splat");
				if (splat != null)
					splat.Play();
				
				// The burst is made 1.5 times wider and twice as tall as the default, all scaled
				// by EmitterScale.
				var exploEmitter = new AcidExploEmitter(emitter.Target) {
					Scale = new Vector3(1.5f, 2, 1.5f) * EmitterScale,
					Size = EmitterScale
				};
				
				exploEmitter.Start();
			}
			// The tilt is reset whether or not the animation was cancelled.
			Parent.Rotation = 0;
		}
		
		public override bool Ended
		{
			// The base duration is zero, so this override is what keeps the animation alive until
			// the stream reaches its target.
			get { return base.Ended && (cancelled || (emitter != null && emitter.Done)); }
		}
	}
}
