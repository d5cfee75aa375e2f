/*
 * A one-shot additive slash effect that emits a single particle, fixed at the angle passed to the
 * constructor. Start registers the emitter with the shared particle system and then emits that
 * particle. Each Update adds the elapsed time to the emitter's own clock before the base update
 * runs. UpdateParticle turns that clock into an energy value that falls linearly from 1 to 0 over
 * 0.2 seconds. That energy sets both the sine-eased opacity and the shape of the drawn rectangle.
 * When energy reaches zero, the particle dies and the emitter marks itself done.
 */
using System;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MidBoss.Entities;

namespace MidBoss.Graphics
{
    public class HitSlashEmitter : Emitter, IEmitter
    {
        TimeSpan duration = TimeSpan.FromSeconds(0.2);
        TimeSpan time;
        EasingFormula opacityEase = new SineEase();
        float rotation;
        bool isAttack = false;

        /// <summary>
        /// The effect is centred half the entity's world height above the entity's world position,
        /// so it lands on the body rather than at the feet.
        /// </summary>
        public HitSlashEmitter(IEntity target, float rotation) :
            this(Renderer.EntityToWorld(target) + new Vector3D(0, Renderer.EntityWorldHeight(target) * 0.5, 0), rotation)
        { }

        public HitSlashEmitter(Vector3D position, float rotation) :
            base(Engine.ParticleSystem, position, Resources.GetTexture("particle_hitorb"), BlendState.Additive)
        {
            this.rotation = rotation;
        }

        public override void Update(TimeSpan elapsed)
        {
            this.time += elapsed;
            base.Update(elapsed);
        }

        public override void RenderParticle2D(SpriteBatch batch, Particle particle, Vector3 transformed)
        {
            // As energy falls, width grows from 1x to 2.5x the texture width and height shrinks
            // from 0.25x to 0, both times particle Size. At energy 0.5 the slash is 1.75x wide and
            // 0.125x tall. Position is floored and size rounded up, and the origin is the texture
            // centre, so rotation pivots about the middle.
            batch.Draw(this.Texture,
                new Rectangle(((double)transformed.X).Floor(), ((double)transformed.Y).Floor(), ((double)(this.Texture.Width * (2.5f).Lerp(1f, particle.Energy) * particle.Size)).Ceiling(), ((double)(this.Texture.Height * 0.25f * particle.Energy * particle.Size)).Ceiling()),
                null,
                particle.Color,
                particle.Rotation,
                new Vector2(this.Texture.Width / 2f, this.Texture.Height / 2f),
                SpriteEffects.None,
                transformed.Z);
        }

        protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
        {
            // Energy comes from the emitter clock, not the particle's own age. With the 0.2 s
            // duration, after 0.05 s energy is 1 - 0.25 = 0.75. Clamp keeps it in [0, 1].
            particle.Energy = (1 - (float)this.time.Divide(this.duration)).Clamp(0, 1);
            particle.Color = this.Color * this.Alpha * (this.opacityEase.EaseF(particle.Energy));
            if (particle.Energy <= 0)
            {
                particle.Dead = true;
                this.Done = true;
            }
        }

        public override Particle EmitParticle()
        {
            Particle p = base.EmitParticle();
            p.Rotation = this.rotation;
            // The spawn point is offset 0.11 along X and Z, the same offset HitSparkEmitter uses.
            p.Position += new Vector3D(0.11f, 0.0, 0.11f);
            return p;
        }

        public void Start()
        {
            Engine.ParticleSystem.AddScaled(this);
            this.EmitParticle();
        }

        public bool AlwaysVisible
        {
            get;
            set;
        }

        public bool IsAttackEmitter
        {
            get { return this.isAttack; }
            set { this.isAttack = value; }
        }

        /// <summary>
        /// The explicit interface property forwards to the inherited Position, so setting it
        /// through IEmitter moves the emitter itself.
        /// </summary>
        Vector3D IEmitter.Position
        {
            get
            {
                return this.Position;
            }
            set
            {
                this.Position = value;
            }
        }
    }
}
