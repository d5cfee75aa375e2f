using System;
using Galsavel.Framework.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MidBoss.Graphics.Sprites
{
    /// <summary>
    /// Mid, the little spirit that hovers by the mobile it possesses: flaps through its frames
    /// and drifts about by its movement.
    /// </summary>
    public class MidSprite : BasicSprite
    {
        private static readonly TimeSpan frameDuration = TimeSpan.FromSeconds(0.1);

        private SourceTexture[] frames;

        public MidSprite(params SourceTexture[] frames)
            : base(frames[0])
        {
            this.frames = frames;
            Movement = new MidIdleMovement();
        }

        public override void Render(SpriteBatch batch, Vector2 pos, Direction dir, Color color, bool occludes, float z)
        {
            Movement = Movement.Update();
            texture = frames[(int)(Timing.GameTime.Ticks / frameDuration.Ticks % frames.Length)];
            base.Render(batch, pos, dir, color, occludes, z);
        }

        public override ISprite Clone()
        {
            return new MidSprite(frames);
        }

        public override SourceTexture Portrait
        {
            get { return frames[0]; }
        }

        public override bool Animated
        {
            get { return true; }
        }

        /// <summary>How Mid is drifting about; its offset is added to Mid's position.</summary>
        public MidMovement Movement { get; set; }

        /// <summary>Whether Mid is out talking in a conversation.</summary>
        public bool IsConvo { get; set; }
    }
}
