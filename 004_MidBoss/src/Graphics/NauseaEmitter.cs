/*
 * Draws vomit particles as streaks from where each one was emitted down to where it is now.
 * EmitParticle stores the spawn position in Tag and picks a random size. UpdateParticle keeps the
 * rotation fixed and sets a velocity that grows as energy falls. RenderParticle2D builds a
 * rectangle from the projected spawn point to the current screen position, with a width eased by
 * energy.
 */
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using MidBoss.Entities;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace MidBoss.Graphics
{
    public class NauseaEmitter : RandomEmitter
    {
        private EasingFormula widthEase;

        public NauseaEmitter(IEntity entity, BlendState blend = null)
            : base(entity, Resources.GetTexture("particle_vomit"), blend ?? BlendState.AlphaBlend)
        {
            Size = .5f;
            widthEase = new SineEase();
            Padding = new Vector2(-6, -4);
        }

        public override void RenderParticle2D(SpriteBatch batch, Particle particle, Vector3 transformed)
        {
            var originalPos = Engine.Renderer.WorldToScreen((Vector3D)particle.Tag);
            // The eased energy is scaled by .9 and shifted by .1, so an eased value of 0 still
            // leaves a tenth of the full width.
            var widthAmount = widthEase.EaseF(particle.Energy) * .9f + .1f;
            var left = Calc.Round(originalPos.X - (Texture.Width * particle.Size / 2 * widthAmount));
            var y = Calc.Round(originalPos.Y - (Texture.Height * particle.Size / 2));
            var right = Calc.Round(originalPos.X + (Texture.Width * particle.Size / 2 * widthAmount));
            // The top edge comes from the spawn point and the bottom from the current position, so
            // the rectangle lengthens as the particle moves.
            var bottom = Calc.Round(transformed.Y + (Texture.Height * particle.Size / 2));

            var rect = new Rectangle(left, y, right - left, bottom - y);

            var originalHeight = rect.Height / particle.Size / Texture.Height;

            batch.Draw(Texture, rect, null,
                particle.Color * Alpha, 0, new Vector2(0, Texture.Height / 2f / originalHeight),
                SpriteEffects.None, transformed.Z);

        }

        protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
        {
            // The rotation is saved and put back after the base update, which discards the base
            // spin. Draw is passed rotation 0 anyway.
            var orig = particle.Rotation;

            base.UpdateParticle(particle, elapsed);

            particle.Rotation = orig;
            // The speed grows as energy drops: with Size .5 and energy .25, the Y velocity is
            // -(.75)*.5*2 = -.75.
            particle.Velocity = new Vector3(0, -(1 - particle.Energy) * Size * 2, 0);
        }

        public override Particle EmitParticle()
        {
            var p = base.EmitParticle();
            // RenderParticle2D casts Tag back to Vector3D, so every particle must come from this
            // method.
            p.Tag = p.Position;
            // The size is uniform between half of Size and all of Size, so .25 to .5 with the
            // default Size of .5.
            p.Size = (float)Random.NextDouble() * .5f * Size + .5f * Size;
            return p;
        }
    }
}
