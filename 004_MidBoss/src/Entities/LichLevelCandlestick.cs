/*
 * Gold tall candlestick that starts out unlit.
 */
using Galsavel.Framework;
using Galsavel.Framework.Xml;
using Galsavel.Framework.Random;
using MidBoss.Graphics;
using MidBoss.Convo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Galsavel.Framework.Xna;
using MidBoss.Graphics.Sprites;


namespace MidBoss.Entities
{
    [Spawnable("Lich level candlestick", DisplayName = "Tall candlestick")]
    public class LichLevelCandlestick : GoldTallCandlestick
    {
        public LichLevelCandlestick(long? id = null)
            : base(id)
        {
            // Goes through the property setter, so the sprite is cleared, the "_off" variant is
            // used and no light emitter is started.
            this.IsTurnedOff = true;
        }
    }
}
