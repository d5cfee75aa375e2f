/*
 * Plays a knock-back death for an entity: three shrinking hops lift it off the ground while it
 * slides a short way along a diagonal and tips over. The constructor picks the slide direction and
 * the tilt side from the hit direction and nearby walkable tiles, then builds the hops. Animate
 * advances the hop in flight and plays a landing thud with a brief hitstop each time one ends. It
 * sets height, rotation and position from the shared elapsed time. Finish snaps to the final pose
 * and, unless cancelled, reports the death.
 */
using Galsavel.Framework.Easing;
using Galsavel.Framework.Random;
using Galsavel.Framework.Xna;
using MidBoss.Combat;
using MidBoss.Environments;
using MidBoss.Graphics.Sprites;
using MidBoss.Entities;
using Galsavel.Framework.Xna.Particles;
using Galsavel.Framework.Xna.Audio;
using Galsavel.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.Graphics
{
    public class DeathAnimation : Animation
    {
        /// <summary>
        /// Hops play in order; curBounce indexes the one in flight and equals Count once all have
        /// landed.
        /// </summary>
        private List<Hop> bounces;
        private int curBounce;
        protected Vector2 impactDir;
        protected Vector2 startPos;
        private int rotDir;

        /// <summary>
        /// Slide length in DisplayPosition units, reached when BounceDuration has elapsed.
        /// </summary>
        protected float bounceDistance = .4f;

        /// <summary>
        /// Seeded from the entity ID, so the pitch jitter of the landing sounds repeats the same
        /// way each time that entity dies.
        /// </summary>
        private Random random;

        public bool DespawnOnFinish { get; set; }

        public DeathAnimation(IEntity entity, Vector2 impactDir) : base(AnimationType.Scaled, entity, TimeSpan.FromSeconds(.95))
        {
            BounceDuration = Duration;
            DespawnOnFinish = true;
            pauses = true;
            startPos = Parent.DisplayPosition;
            Parent.Pivot = PivotPoint.Feet;
            // The sign of X after rotating the hit direction by a quarter of pi picks the tilt
            // side, and that side fixes the slide to one of two diagonals.
            var rot = Vector2Extensions.Rotate(impactDir, MathHelper.PiOver4);
            rotDir = rot.X > 0 ? 1 : -1;

            if (rotDir > 0)
            {
                this.impactDir = new Vector2(1, -1);

                // A blocked diagonal tile with an open side tile widens the slide: (1.5, -1)
                // normalizes to about (0.83, -0.55). With both tiles blocked it narrows to (0.5,
                // -1), about (0.45, -0.89).
                if (!Parent.World[Parent.X + 1, Parent.Y - 1].IsWalkable && Parent.World[Parent.X + 1, Parent.Y].IsWalkable)
                    this.impactDir.X += .5f;
                else if (!Parent.World[Parent.X + 1, Parent.Y - 1].IsWalkable && !Parent.World[Parent.X + 1, Parent.Y].IsWalkable)
                    this.impactDir.X -= .5f;
            }
            else
            {
                this.impactDir = new Vector2(-1, 1);

                if (!Parent.World[Parent.X - 1, Parent.Y + 1].IsWalkable && Parent.World[Parent.X, Parent.Y + 1].IsWalkable)
                    this.impactDir.Y += .5f;
                else if (!Parent.World[Parent.X - 1, Parent.Y + 1].IsWalkable && !Parent.World[Parent.X, Parent.Y + 1].IsWalkable)
                    this.impactDir.Y -= .5f;
            }

            if (this.impactDir != Vector2.Zero)
                this.impactDir.Normalize();


            // A mirrored sprite flips the tilt so that on screen the body still falls away from
            // the hit.
            if (entity.Sprite != null && entity.Sprite.Mirrored)
                rotDir = -rotDir;


            bounces = new List<Hop>();
            // The hops take 50%, 30% and 15% of BounceDuration, so the last one lands at 95% and
            // the slide ends just after the final thud.
            bounces.Add(new Hop(30, TimeSpan.FromSeconds(BounceDuration.TotalSeconds * .5)));
            bounces.Add(new Hop(15, TimeSpan.FromSeconds(BounceDuration.TotalSeconds * .3)));
            bounces.Add(new Hop(08, TimeSpan.FromSeconds(BounceDuration.TotalSeconds * .15)));

            random = new MersenneTwister((int)Parent.ID);
        }

        public TimeSpan BounceDuration;

        public override void Animate(TimeSpan elapsed)
        {
            base.Animate(elapsed);

            var mobile = Parent as IMobile;

            if (curBounce < bounces.Count)
            {
                var hop = bounces[curBounce];

                hop.Update(elapsed);

                Sound sound = null;

                // This is a loop rather than an if so that one long frame can finish several hops,
                // and each landing still gets its sound and hitstop.
                while (curBounce < bounces.Count && bounces[curBounce].Done)
                {
                    curBounce++;

                    if (sound == null)
                        sound = Resources.GetSound("sound_whud");

                    var ps = 0f;
                    if (mobile != null)
                    {
                        // Size offsets the pitch by up to 1 - PitchShift: Tiny sounds higher, Huge
                        // lower, and sizes not listed keep 0.
                        var increment = 1 - sound.PitchShift;

                        switch (mobile.Size)
                        {
                            case EntitySize.Tiny: ps = increment; break;
                            case EntitySize.Small: ps = increment * .67f; break;
                            case EntitySize.Large: ps = -increment * .67f; break;
                            case EntitySize.Huge: ps = -increment; break;
                        }
                    }

                    // Volume falls with each landing: 1 for the first, 1/2^1.33 ≈ 0.40 for the
                    // second and about 0.23 for the third. Pitch adds a random offset within
                    // ±PitchShift to the size offset.
                    sound.Play(1 / Calc.Pow(curBounce, 1.33f), 0,
                        ((float)random.NextDouble() - .5f) * 2 * sound.PitchShift + ps);

                    Hitstop.Stop(2);

                    if (curBounce < bounces.Count)
                    {
                        // The next hop gets the time left after subtracting every finished hop's
                        // duration, so this frame's overshoot carries into it instead of being
                        // lost.
                        var t = time;

                        for (var i = 0; i < curBounce; i++)
                            t -= bounces[i].Duration;

                        bounces[curBounce].Update(t);
                    }
                }
            }

            if (mobile != null)
            {
                // The body tips linearly during the first hop only, then holds the full
                // DeathRotation on the chosen side.
                if (curBounce == 0)
                    mobile.Rotation = Calc.Lerp(0, mobile.DeathRotation * rotDir, (float)Calc.Clamp(time.Divide(bounces[curBounce].Duration), .0, 1.0));
                else
                    mobile.Rotation = mobile.DeathRotation * rotDir;
            }


            if (curBounce < bounces.Count)
                Parent.Height = Calc.Round(bounces[curBounce].Height);
            else
                Parent.Height = 0;

            // Slide progress runs over the whole BounceDuration, whichever hop is active, and the
            // clamp keeps overshoot from pushing past the end point.
            Parent.DisplayPosition = startPos + Vector2.Lerp(Vector2.Zero, bounceDistance * impactDir, (float)Calc.Clamp(time.Divide(BounceDuration), .0, 1.0));
        }

        public override void Finish()
        {
            base.Finish();

            // A cancelled animation leaves the entity where it is and does not call Died.
            if (!cancelled)
            {
                Parent.Height = 0;
                Parent.DisplayPosition = startPos + Vector2.Lerp(Vector2.Zero, bounceDistance * impactDir, 1);

                if (DespawnOnFinish && Parent != null && Parent is IMobile)
                    ((IMobile)Parent).Died();
            }
        }
    }
}
