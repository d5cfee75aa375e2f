/*
 * Plays a 1.5 s raising effect on a mobile. For the first phase, the implosion emitter's
 * one-second EmitDuration, the entity darkens toward black while implosion and despawn emitters
 * run and a fading camera shake builds. On the first frame past that point it restores the color,
 * fires a burst and a projection, removes the despawn emitter, shakes the camera once and starts a
 * hop. The remaining time eases height, rotation and display position back to the tile center.
 * Start must precede Animate, since the emitters and original color are created there. Cancel and
 * Finish both snap the mobile back through End.
 */
using System;
using Galsavel.Framework;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;
using MidBoss.Entities;
using MidBoss.Items;

namespace MidBoss.Graphics
{
    public class ReanimationAnimation : Animation
    {
        public float ShakeAmount { get { return shakeAmount; } set { shakeAmount = value; } }

        public ReanimationAnimation(IMobile mobile)
            : base(AnimationType.Scaled, mobile, TimeSpan.FromSeconds(1.5))
        {
            this.mobile = mobile;
            rotEase = new CircleEase(EaseMode.Out);
        }

        private IMobile mobile;
        private ImplosionEmitter emitter;
        private DespawnEmitter despawnEmitter;
        private Color? originalColor;
        private bool flipped;
        private Hop hop;
        private float startRotation, shakeAmount = 0.8f;
        private Vector2 startPosition;
        private EasingFormula rotEase;

        public override void Animate(TimeSpan elapsed)
        {
            base.Animate(elapsed);

            if (time <= emitter.EmitDuration)
            {
                // pct runs 0..1 across the darkening phase. At 0.5 s of a 1 s phase the color is
                // halfway to black.
                float pct = (float)Calc.Clamp(time.Divide(emitter.EmitDuration), 0, 1);

                // Palettized colors are decoded into their three palette colors. Each is darkened
                // on its own and then re-encoded with the same alpha.
                if (Parent.Palettized)
                {
                    Color prim, sec, alt;
                    Engine.Palette.ReversePaletteColors(Parent.Color, out prim, out sec, out alt);
                    float alpha = Parent.Color.A / 255f;
                    Parent.Color = Engine.Palette.GetPaletteColor(Color.Lerp(prim, new Color(0, 0, 0), pct), Color.Lerp(sec, new Color(0, 0, 0), pct), Color.Lerp(alt, new Color(0, 0, 0), pct), alpha);
                }
                else
                {
                    Parent.Color = Color.Lerp(originalColor.Value, new Color(0, 0, 0), pct);
                }

                return;
            }
            else if (!flipped)
            {
                flipped = true;
                Parent.Color = originalColor.Value;

                var decay = new BurstEmitter(emitter.Position, 40)
                {
                    Size = 0.75f,
                    Color = new Color(64, 16, 16),
                    Distance = 2
                };

                decay.Start();

                Engine.ParticleSystem.Remove(despawnEmitter);

                var proj = new ProjectionEmitter(Parent, TimeSpan.FromSeconds(0.4)) { Size = 5 };
                proj.Start();

                // The hop covers the remaining 0.5 s. It is advanced at once by the time already
                // past the boundary, so if time is 1.02 s the hop starts 0.02 s in.
                hop = new Hop(16, Duration - emitter.EmitDuration);
                hop.Update(time - emitter.EmitDuration);

                startRotation = Parent.Rotation;
                startPosition = Parent.DisplayPosition;

                Engine.Renderer.Camera.Shake(amount: shakeAmount, duration: TimeSpan.FromSeconds(0.3));
            }
            else
            {
                hop.Update(elapsed);
            }

            // dn runs 0..1 over the second phase. At time 1.25 s it is 0.25 / 0.5 = 0.5.
            float dn = (float)Calc.Clamp((time - emitter.EmitDuration).Divide(Duration - emitter.EmitDuration), 0, 1);

            Parent.Height = Calc.Floor(hop.Height);
            Parent.Rotation = Calc.Lerp(startRotation, 0, rotEase.EaseF(dn));
            Parent.DisplayPosition = Vector2.Lerp(startPosition, new Vector2(Parent.X + 0.5f, Parent.Y + 0.5f), dn);
        }

        public override void Start()
        {
            base.Start();

            Parent.Height = 0;
            originalColor = Parent.Color;

            emitter = new ImplosionEmitter(Parent)
            {
                Size = 0.75f,
                Color = new Color(64, 16, 16),
                EmitDuration = TimeSpan.FromSeconds(1),
                Distance = 3
            };

            // The implosion point is moved a quarter of the entity's world height along +X/-Z. The
            // direction flips for a missing or mirrored sprite and flips again for negative
            // rotation.
            float off = Renderer.EntityWorldHeight(Parent) / 4;
            if (Parent.Sprite == null || Parent.Sprite.Mirrored)
                off = -off;
            if (Parent.Rotation < 0)
                off = -off;

            emitter.Position += new Vector3D(off, 0, -off);
            emitter.Start();

            despawnEmitter = DespawnAnimation.CreateEmitter(Parent);
            // The despawn emitter uses the implosion's duration and color so both effects end
            // together at the phase boundary.
            despawnEmitter.EmitDuration = emitter.EmitDuration;
            despawnEmitter.Color = emitter.Color;
            despawnEmitter.Start();

            Engine.Renderer.Camera.Shake(amount: shakeAmount, duration: emitter.EmitDuration, fade: true, ease: new PowerEase(4, EaseMode.In), fadeOut: true);
        }

        public override void Cancel()
        {
            base.Cancel();
            End();
        }

        public override void Finish()
        {
            base.Finish();
            End();
        }

        private void End()
        {
            // End snaps the mobile to its tile center with no height or tilt. It restores the
            // color captured in Start, or keeps the current color if Start never captured one.
            mobile.DisplayPosition = new Vector2(mobile.X + 0.5f, mobile.Y + 0.5f);
            mobile.Height = 0;
            mobile.Rotation = 0;
            mobile.Color = originalColor == null ? mobile.Color : originalColor.Value;
        }
    }
}
