/*
 * Particle emitter for a missile particle that accelerates from its start point toward a fixed
 * target, curving by an arc angle, and draws a fading trail. Start registers the emitter and emits
 * a particle. UpdateParticle steers the particle each frame and marks both particle and emitter
 * done once it reaches or would pass the target. The particle's Tag holds two earlier recorded
 * positions, which UpdateParticle shifts each frame and RenderParticle2D uses for three trail
 * segments.
 */
namespace MidBoss.Graphics
{
    using System;
    using Entities;
    using Galsavel.Framework;
    using Galsavel.Framework.Xna;
    using Galsavel.Framework.Xna.Particles;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public class MagicMissileEmitter : Emitter, IEmitter
    {
        const float bloomFactor = 2;

        Vector3D target;
        float speed, arcRot;
        bool isAttack = true;

        public MagicMissileEmitter(Vector3D position, Vector3D target, float rotation, SourceTexture texture = null, BlendState blend = null)
            : base(Engine.ParticleSystem, position, texture ?? Resources.GetTexture("particle_magic_missile"), blend ?? BlendState.Additive)
        {
            this.target = target;
            speed = 25;
            arcRot = rotation;
        }

        /// <summary>
        /// The entity overload aims from half of one entity's world height to half of the other's.
        /// </summary>
        public MagicMissileEmitter(IEntity from, IEntity target, float rotation, SourceTexture texture = null, BlendState blend = null)
            : this(Renderer.EntityToWorld(from) + new Vector3D(0, Renderer.EntityWorldHeight(from) / 2f, 0), Renderer.EntityToWorld(target) + new Vector3D(0, Renderer.EntityWorldHeight(target) / 2f, 0), rotation, texture, blend)
        {
        }

        public override void RenderParticle2D(SpriteBatch batch, Particle particle, Vector3 transformed)
        {
            batch.Draw(Texture, new Vector2(transformed.X, transformed.Y), null, particle.Color * 0.75f, particle.Rotation, new Vector2(Texture.Width / 2f, Texture.Height / 2f), particle.Size, SpriteEffects.None, transformed.Z);
            // The head is drawn twice: a 0.75-strength copy at particle size and a 0.33-strength
            // copy at bloomFactor (2x) size.
            batch.Draw(Texture, new Vector2(transformed.X, transformed.Y), null, particle.Color * 0.33f, particle.Rotation, new Vector2(Texture.Width / 2f, Texture.Height / 2f), particle.Size * bloomFactor, SpriteEffects.None, transformed.Z);
            Vector3D pos;
            Vector3D diff;
            var iterations = 3;
            var rot = particle.Rotation;
            pos = particle.Position;
            diff = pos - particle.LastPosition;
            for (var i = 0; i < iterations; i++)
            {
                // Each step moves back a third of the latest movement, so three steps cover about
                // one frame's travel.
                pos -= diff * 0.33f;
                transformed = Engine.Renderer.WorldToScreen(pos);
                // The ghost scale runs 0.9, 0.8, 0.7 here, 0.6 to 0.4 in the second loop and 0.3
                // to 0.1 in the third, so the nine trail copies shrink and fade with distance.
                var param = (float)(iterations * 3 - i) / (float)(iterations * 3 + 1);
                batch.Draw(Texture, new Vector2(transformed.X, transformed.Y), null, particle.Color * 0.4f * param, rot, new Vector2(Texture.Width / 2f, Texture.Height / 2f), particle.Size * param, SpriteEffects.None, transformed.Z);
                batch.Draw(Texture, new Vector2(transformed.X, transformed.Y), null, particle.Color * 0.27f * param, rot, new Vector2(Texture.Width / 2f, Texture.Height / 2f), particle.Size * param * bloomFactor, SpriteEffects.None, transformed.Z);
            }

            pos = particle.LastPosition;
            // The second segment walks back from LastPosition along the gap to the recorded
            // position in Tag[0], oriented along that gap.
            diff = pos - ((Vector3D[])particle.Tag)[0];
            rot = Engine.Renderer.OrientParticle((Vector3)diff, particle.Rotation);
            for (var i = 0; i < iterations; i++)
            {
                pos -= diff * 0.33f;
                transformed = Engine.Renderer.WorldToScreen(pos);
                var param = (float)(iterations * 2 - i) / (float)(iterations * 3 + 1);
                batch.Draw(Texture, new Vector2(transformed.X, transformed.Y), null, particle.Color * 0.4f * param, rot, new Vector2(Texture.Width / 2f, Texture.Height / 2f), particle.Size * param, SpriteEffects.None, transformed.Z);
                batch.Draw(Texture, new Vector2(transformed.X, transformed.Y), null, particle.Color * 0.27f * param, rot, new Vector2(Texture.Width / 2f, Texture.Height / 2f), particle.Size * param * bloomFactor, SpriteEffects.None, transformed.Z);
            }

            pos = ((Vector3D[])particle.Tag)[0];
            // The third segment uses the oldest pair, Tag[0] back toward Tag[1].
            diff = pos - ((Vector3D[])particle.Tag)[1];
            rot = Engine.Renderer.OrientParticle((Vector3)diff, rot);
            for (var i = 0; i < iterations; i++)
            {
                pos -= diff * 0.33f;
                transformed = Engine.Renderer.WorldToScreen(pos);
                var param = (float)(iterations - i) / (float)(iterations * 3 + 1);
                batch.Draw(Texture, new Vector2(transformed.X, transformed.Y), null, particle.Color * 0.4f * param, rot, new Vector2(Texture.Width / 2f, Texture.Height / 2f), particle.Size * param, SpriteEffects.None, transformed.Z);
                batch.Draw(Texture, new Vector2(transformed.X, transformed.Y), null, particle.Color * 0.27f * param, rot, new Vector2(Texture.Width / 2f, Texture.Height / 2f), particle.Size * param * bloomFactor, SpriteEffects.None, transformed.Z);
            }
        }

        protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
        {
            // Energy ramps from 0 to 1 at 4 per second, so full speed 25 comes after 0.25 s; at
            // 0.1 s the speed factor is 25 × 0.4 = 10.
            particle.Energy = Calc.Clamp(particle.Energy + (float)elapsed.TotalSeconds * 4, 0, 1);
            Vector3D dir, ndir;
            // Reaching the target kills the particle and sets the emitter's Done flag.
            if ((particle.Position - target).Length() < 0.0001f)
            {
                particle.Dead = true;
                Done = true;
                return;
            }

            dir = target - particle.Position;
            ndir = dir;
            if (dir != Vector3D.Zero)
                ndir.Normalize();
            // Max with float.Epsilon keeps the speed factor above zero even when energy is 0.
            ndir *= (double)speed * Math.Max(float.Epsilon, particle.Energy);
            // If this frame's step would reach or pass the target, the missile stops instead of
            // overshooting.
            if (dir.Length() > (ndir * elapsed.TotalSeconds).Length())
            {
                particle.Velocity = (Vector3)ndir;
            }
            else
            {
                particle.Dead = true;
                Done = true;
            }

            float arcos, arsin;
            arcos = (float)Math.Cos(arcRot);
            arsin = (float)Math.Sin(arcRot);
            // The upward boost is (1 - Energy)^3 × 37.5 × cos(arcRot): full at launch and gone
            // once energy hits 1.
            particle.Velocity.Y += (float)Math.Pow(1 - particle.Energy, 3) * speed * 1.5f * arcos;
            // norm is the velocity turned 90 degrees in the horizontal plane. Adding sin(arcRot)
            // of it bends the path sideways, so arcRot 0 gives a purely upward arc and π/2 a
            // purely sideways one.
            var norm = new Vector3(particle.Velocity.Z, 0, -particle.Velocity.X);
            particle.Velocity += norm * arsin;

            LastVelocity = particle.Velocity;
            particle.Rotation = Engine.Renderer.OrientParticle(particle.Velocity, particle.Rotation);
            // This shifts the history: the older slot takes the previous newer value, and the
            // newer slot takes LastPosition.
            var tags = (Vector3D[])particle.Tag;
            tags[1] = tags[0];
            tags[0] = particle.LastPosition;
        }

        public override Particle EmitParticle()
        {
            var particle = base.EmitParticle();
            particle.Energy = 0;
            // Both history slots start at the launch point, so the trail begins collapsed onto it.
            particle.Tag = new Vector3D[] { particle.Position, particle.Position };
            return particle;
        }

        #region IEmitter

        public void Start()
        {
            Engine.ParticleSystem.AddScaled(this);
            EmitParticle();
        }

        public Vector3 LastVelocity { get; protected set; }

        public bool AlwaysVisible { get; set; }

        public bool IsAttackEmitter { get { return isAttack; } set { isAttack = value; } }

        Vector3D IEmitter.Position { get { return Position; } set { Position = value; } }

        #endregion
    }
}
