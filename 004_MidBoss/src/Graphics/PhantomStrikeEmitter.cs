/*
 * Sweeps particles along a straight line through Position in the direction of Direction, fading
 * them in and then out. Each particle's Tag is read as an elapsed TimeSpan. Both UpdateParticle
 * and RenderParticle2D divide it by Duration into a clamped 0..1 progress. Update turns that into
 * colour, and render into an eased position from .75 units behind Position to .75 units ahead.
 * Mirrored reports whether the direction points right on screen.
 */
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using MidBoss.Entities;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Xna.Particles;

namespace MidBoss.Graphics
{
    public class PhantomStrikeEmitter : ProjectionEmitter
    {
        public PhantomStrikeEmitter(IEntity entity, System.TimeSpan duration) : base(entity, duration)
        {
            inEase = new SineEase();
            outEase = new SineEase(Galsavel.Framework.Easing.EaseMode.EaseOut);

            moveEase = new CircleEase();

            this.Size = 1;
        }

        private EasingFormula inEase, outEase;

        private EasingFormula moveEase;

        Vector3 direction;

        protected override void RenderParticle2D(SpriteBatch batch, Particle particle, Vector3 transformed, Color color)
        {
            // Clamping keeps the eased position at the end of the line once the elapsed time
            // passes Duration.
            var progress = (float)Calc.Clamp(((System.TimeSpan)particle.Tag).Divide(Duration), 0d, 1d);

            var pos = (Vector3D)Position;

            // With a unit direction the sweep is 1.5 units long, centred on Position, and moveEase
            // shapes the speed along it.
            var start = pos - (Vector3D)(direction * .75f);
            var end = pos + (Vector3D)(direction * .75f);

            pos = Vector3D.Lerp(start, end, moveEase.EaseF(progress));

            transformed = Engine.Renderer.WorldToScreen(pos);
            // The incoming transformed value is replaced, so the drawn position depends only on
            // progress, not on the particle's own position.
            base.RenderParticle2D(batch, particle, transformed, color);
        }

        protected override void UpdateParticle(Particle particle, System.TimeSpan elapsed)
        {
            base.UpdateParticle(particle, elapsed);

            var progress = (float)Calc.Clamp(((System.TimeSpan)particle.Tag).Divide(Duration), 0d, 1d);

            // The first 30% of progress fades in and the remaining 70% fades out. Progress .15
            // gives .5 to inEase; progress .65 gives (.65-.3)/.7 = .5 to outEase.
            if (progress < .3f)
            {
                progress = Calc.Clamp(progress / .3f, 0f, 1f);
                var amount = inEase.EaseF(progress);
                particle.Color = Color.White * amount;
            }
            else
            {
                progress = Calc.Clamp((progress - .3f) / .7f, 0f, 1f);
                var amount = 1 - outEase.EaseF(progress);
                particle.Color = Color.White * amount;
            }
        }

        /// <summary>
        /// A zero vector is kept as is, because normalising it would divide by a zero length.
        /// </summary>
        public Vector3 Direction { get { return direction; } set { direction = value; if (direction != Vector3.Zero) direction.Normalize(); } }

        public override bool Mirrored
        {
            get
            {
                // The direction and the origin are both projected to the screen; a positive X
                // difference means the sweep moves rightward on screen.
                return (Engine.Renderer.WorldToScreen((Vector3D)direction) - Engine.Renderer.WorldToScreen(Vector3D.Zero)).X > 0;
            }
        }
    }
}
