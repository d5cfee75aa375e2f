/*
 * Emits dark purple smoke from an entity's tile, using TileEmitter's burst, energy decay and spin.
 * The constructor tunes the count, interval, colour and speeds. EmitParticle starts each particle
 * at a Y velocity of .75, and UpdateParticle raises that by 1.25 per second. While energy is above
 * .8, the particle fades in and grows before the base fade-out takes over.
 */
using MidBoss.Entities;
using MidBoss.Graphics.Sprites;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Galsavel.Framework;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.Graphics
{
    public class MiasmaEmitter : TileEmitter
    {
        private IEntity entity;

        public MiasmaEmitter(IEntity entity)
            : base(entity.Position, Resources.GetTexture("particle_smoke"), BlendState.AlphaBlend)
        {
            ParticleCount = 2;
            AddRandomEnergy = true;

            EmitInterval = TimeSpan.FromSeconds(.02);

            Color = Color.Purple.Mix(Color.Black, .5f);
            Alpha = .33f;

            EnergySpeed = .5f;
            RotationSpeed = .25f;

            this.entity = entity;
        }

        protected override void UpdateParticle(Particle particle, TimeSpan elapsed)
        {
            // The velocity change is made before the base update, which then sets energy and
            // colour; the fade-in block below overrides that colour.
            particle.Velocity.Y += (float)elapsed.TotalSeconds * 1.25f;
            base.UpdateParticle(particle, elapsed);

            var mid = .8f;
            if (particle.Energy > mid)
            {
                // t runs from 0 at energy 1 to 1 at energy .8. At energy .9, t is .5, giving
                // colour Color*Alpha*.4 and size .55. At .8 the factor reaches .8, which matches
                // the base Color*Alpha*Energy, so there is no jump.
                var t = ((1 - particle.Energy) / (1 - mid));
                particle.Color = Color * Alpha * Calc.Lerp(0, mid, t);
                particle.Size = Calc.Lerp(.1f, 1, t);
            }
        }

        public override Particle EmitParticle()
        {
            var p = base.EmitParticle();
            p.Velocity.Y = .75f;
            return p;
        }
    }

}
