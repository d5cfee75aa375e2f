/*
 * Plays a fear cry lasting 80% of the fear sound. Start cancels the parent's current animation,
 * launches a ProjectionEmitter running twice that duration, and begins a persisting camera shake.
 * Animate starts a shorter shake each time the previous one has ended, so it relies on Start
 * having created the emitter.
 */
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using MidBoss.Entities;
using System;
using Color = Microsoft.Xna.Framework.Color;
using Sound = Galsavel.Framework.Xna.Audio.Sound;

namespace MidBoss.Graphics
{
    public class FearAnimation : Animation {
        private ProjectionEmitter emitter;

        /// <summary>
        /// A 2 s sound gives a 1.6 s animation.
        /// </summary>
        public FearAnimation(IEntity source) : base(AnimationType.Attack, source, Resources.GetSound("sound_fear").Duration.Multiply(0.8)) {}

        public override void Animate(TimeSpan elapsed) {
            base.Animate(elapsed);

            // The follow-up shake lasts half the emission window, about 0.22 s.
            if(Engine.Renderer.Camera.Shaker.Ended)
                Engine.Renderer.Camera.Shake(0.125f, emitter.EmitDuration.Divide(2), easing: new SineEase(), flipAxis: true);
        }

        public override void Start() {
            base.Start();

            if(Parent.Animation != null) Parent.CancelAnimation();

            emitter = new ProjectionEmitter(Parent, Duration.Multiply(2));
            emitter.Color = Color.White * 0.75f;
            emitter.EmitInterval = TimeSpan.FromSeconds(0.175);
            // Emission lasts 2.5 intervals, 0.4375 s.
            emitter.EmitDuration = emitter.EmitInterval.Multiply(2.5);
            emitter.Start();

            Engine.Renderer.Camera.Shake(0.125f, emitter.EmitDuration, persist: true, easing: new CircleEase(), flipAxis: true, period: new TimeSpan?());
        }
    }
}
