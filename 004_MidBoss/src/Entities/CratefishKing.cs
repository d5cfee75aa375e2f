/*
 * Static entity whose first update moves its drawn position by the world-space vector that spans
 * 30 screen pixels, one unit past its logical position. After that it advances its sprite on every
 * tick. The setDisplayPos flag makes sure the offset is computed only once.
 */
using System;
using MidBoss.Graphics.Sprites;
using Galsavel.Framework.Xna;
using Galsavel.Framework;
using Microsoft.Xna.Framework;

namespace MidBoss.Entities
{
	[Spawnable("Cratefish king")]
	public class CratefishKing : StaticObject
	{
        public override string GraphicsResource { get { return "cratefishking"; } }
     
        private Vector2 worldOffset;

        private bool setDisplayPos;

		public CratefishKing(long? id = null)
			: base(id)
		{
		}

        public override void Update(TimeSpan totalGameTime)
        {
            base.Update(totalGameTime);

            if(!setDisplayPos)
            {
                // The offset is the difference between two unprojected screen points, using the
                // camera as it is on the first update. Later camera changes do not recompute it.
                worldOffset = Engine.Camera.Unproject(new Point(0, 30)) - Engine.Camera.Unproject(Point.Zero);
                // The +1 on each axis is added before the offset is subtracted. For a position of
                // (10, 20) the result is (11, 21) minus worldOffset.
                DisplayPosition = new Vector2(Position.X + 1, Position.Y + 1) - worldOffset;
                setDisplayPos = true;
            }

            KingSprite.Update();
        }

        /// <summary>
        /// The as-cast yields null for any other sprite type, so Update requires Sprite to be a
        /// CratefishKingSprite.
        /// </summary>
        public CratefishKingSprite KingSprite => Sprite as CratefishKingSprite;
	}
}
