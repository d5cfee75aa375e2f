/*
 * Draws the imp in two passes per call: first the body, then one of the flame frames on top, with
 * the same position, direction, colour and depth. Each Render overload swaps the inherited texture
 * field before calling the base renderer and sets it back to this sprite afterwards, so other base
 * members that read it see the body. The flame frame is picked from game time, advancing every 0.1
 * seconds and cycling through the array.
 */
using System;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.Graphics.Sprites
{
    /// <summary>
    /// The imp: its body with a flickering flame drawn over it, and a portrait of its own.
    /// </summary>
    public class ImpSprite : BasicSprite
    {
        private static readonly TimeSpan flameFrameDuration = TimeSpan.FromSeconds(0.1);

        private SourceTexture body;
        private SourceTexture portrait;
        private SourceTexture[] flames;

        public ImpSprite(SourceTexture body, SourceTexture portrait, params SourceTexture[] flames)
            : base(body)
        {
            this.body = body;
            this.portrait = portrait;
            this.flames = flames;
        }

        public override void Render(SpriteBatch batch, Vector2 pos, Direction dir, Color color, bool occludes)
        {
            // Forwards with depth 0, so the two-pass drawing only lives in the overload below.
            Render(batch, pos, dir, color, occludes, 0);
        }

        public override void Render(SpriteBatch batch, Vector2 pos, Direction dir, Color color, bool occludes, float z)
        {
            texture = this;
            base.Render(batch, pos, dir, color, occludes, z);
            texture = Flame;
            base.Render(batch, pos, dir, color, occludes, z);
            texture = this;
        }

        public override void Render(SpriteBatch batch, PivotPoint pivot, Vector2 pos, Direction dir, Color color, float rotation, bool occludes, float z)
        {
            texture = this;
            base.Render(batch, pivot, pos, dir, color, rotation, occludes, z);
            texture = Flame;
            base.Render(batch, pivot, pos, dir, color, rotation, occludes, z);
            texture = this;
        }

        public override void Render(SpriteRot rot, PivotPoint pivot, Vector2 pos, Direction dir, Color color, float rotation, bool occludes, float z)
        {
            texture = this;
            base.Render(rot, pivot, pos, dir, color, rotation, occludes, z);
            texture = Flame;
            base.Render(rot, pivot, pos, dir, color, rotation, occludes, z);
            texture = this;
        }

        public override ISprite Clone()
        {
            // The clone shares the same textures and also copies MouthPosition, which the
            // constructor does not set.
            return new ImpSprite(body, portrait, flames) { MouthPosition = MouthPosition };
        }

        private SourceTexture Flame
        {
            // Counts whole 0.1-second steps of game time and wraps them by the frame count; at
            // 0.35 seconds with 3 frames, 3 steps give index 0. The flames array must not be
            // empty.
            get { return flames[(int)(Timing.GameTime.Ticks / flameFrameDuration.Ticks % flames.Length)]; }
        }

        public override SourceTexture Portrait
        {
            get { return portrait; }
        }

        public override bool Animated
        {
            get { return true; }
        }
    }
}
