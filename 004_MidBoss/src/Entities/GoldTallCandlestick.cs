/*
 * Gold variant of the tall candlestick: it keeps all of TallCandlestick's lighting, saving and
 * on/off logic, and changes only its sprite name and the debris textures shown when it breaks.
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
    [Spawnable("Gold tall candlestick", DisplayName = "Tall candlestick")]
    public class GoldTallCandlestick : TallCandlestick
    {
        public override string GraphicsResource
        {
            get
            {
                // Yields "tallcandlestick_gold"; while the candlestick is turned off, the base
                // Sprite getter appends "_off" to this, giving "tallcandlestick_gold_off".
                return base.GraphicsResource + "gold";
            }
        }

        public GoldTallCandlestick(long? id = null)
            : base(id)
        {
        }

        protected override IEmitter CreateDestructionEmitter()
        {
            return new CandlestickSprayEmitter(
                Resources.GetTexture("particle_candlestick_gold_top"),
                Resources.GetTexture("particle_candlestick_gold_bottom"));
        }
    }
}
