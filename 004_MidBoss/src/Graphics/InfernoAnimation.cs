/*
 * A 0.75-second attack animation that builds a fire effect around its parent and ends in a blast.
 * Start shakes the parent, starts a BurningEmitter and plays a burning sound. Update escalates
 * twice, at 0.25 s and 0.5 s: it replays the sound at a higher pitch, enlarges the emitter and
 * doubles its emission rate. Finish fires two InfernoEmitter bursts, plays a boom and gives a
 * shorter shake. Every step is skipped once the animation is cancelled.
 */
using System;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Audio;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using MidBoss.Combat;
using MidBoss.Entities;

namespace MidBoss.Graphics
{
    public class InfernoAnimation : Animation
    {
        /// <summary>
        /// This counts the escalation steps already done (0, 1 or 2), so each step fires once and
        /// in order.
        /// </summary>
        int burningSoundIndex;
        BurningEmitter burnEmitter;

        public InfernoAnimation(IEntity source) : base(AnimationType.Attack, source, TimeSpan.FromSeconds(0.75)) { }

        public override void Start()
        {
            base.Start();
            if (!this.cancelled)
            {
                this.Parent.Shake(7, TimeSpan.FromSeconds(0.75), true, true);
                this.burnEmitter = new BurningEmitter(this.Parent);
                this.burnEmitter.EmitDuration = TimeSpan.FromSeconds(0.75);
                this.burnEmitter.Start();
                this.PlaySound("sound_burning", 1.0f);
            }
        }

        public override void Update(TimeSpan totalGameTime)
        {
            base.Update(totalGameTime);
            if (!this.cancelled)
            {
                // Because of the else-if, at most one step runs per update. A frame that crosses
                // both thresholds applies the second step on the next update.
                if (this.time >= TimeSpan.FromSeconds(0.25) && this.burningSoundIndex == 0)
                {
                    this.burningSoundIndex++;
                    this.PlaySound("sound_burning", 1.0f, 0.2f);
                    this.burnEmitter.Size += 0.33f;
                    // After both steps the emitter is 0.66 larger and emits at a quarter of its
                    // original interval.
                    this.burnEmitter.EmitInterval = this.burnEmitter.EmitInterval.Divide(2.0);
                }
                else if (this.time >= TimeSpan.FromSeconds(0.5) && this.burningSoundIndex == 1)
                {
                    this.burningSoundIndex++;
                    this.PlaySound("sound_burning", 1.0f, 0.4f);
                    this.burnEmitter.Size += 0.33f;
                    this.burnEmitter.EmitInterval = this.burnEmitter.EmitInterval.Divide(2.0);
                }
            }
        }

        public override void Finish()
        {
            base.Finish();
            if (!this.cancelled)
            {
                InfernoAnimation.StartInfernoEmitters(this.Parent);
                this.PlaySound("sound_bigboom", 0.5f);
                this.Parent.Shake(7, TimeSpan.FromSeconds(0.2), false, true);
            }
        }

        /// <summary>
        /// Two bursts start at the same point, 0.25 above the entity. The first has 20 particles
        /// with the smoke fallback texture, and the second has 60 fire particles spread wider.
        /// Scalar multiplies both spreads: at scalar 1 they are 1.8 and 2.25.
        /// </summary>
        public static void StartInfernoEmitters(IEntity entity, float scalar = 1)
        {
            Vector3D position = Renderer.EntityToWorld(entity) + new Vector3D(0, 0.25, 0);
            
            var emitter = new InfernoEmitter(position, null, 20)
            {
                Spread = 1.8f * scalar,
                Size = 1.25f,
                Alpha = 0.75f
            };
            emitter.Start();

            var emitter2 = new InfernoEmitter(position, Resources.GetTexture("particle_fire"), 60)
            {
                Spread = 2.25f * scalar,
                Size = 1.5f,
                Alpha = 0.75f
            };
            emitter2.Start();
        }

        /// <summary>
        /// A sound that cannot be found is skipped silently, and a null pitch is passed on
        /// unchanged.
        /// </summary>
        private void PlaySound(string name, float volume = 1f, float? pitch = null)
        {
            Sound sound = Resources.GetSound(name);
            if (sound != null)
            {
                sound.Play(volume, 0f, pitch);
            }
        }
    }
}
