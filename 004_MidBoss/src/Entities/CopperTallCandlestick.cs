/*
 * Copper variant of the tall candlestick: it appends "copper" to the inherited graphics resource
 * name and breaks into copper particle debris.
 */
using MidBoss.Combat;
using MidBoss.Graphics;
using MidBoss.Graphics.Sprites;
using MidBoss.Items;
using MidBoss.Items.LootTables;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.Particles;
using Microsoft.Xna.Framework;

namespace MidBoss.Entities
{
	[Spawnable("Copper tall candlestick", DisplayName = "Tall candlestick")]
	public class CopperTallCandlestick : TallCandlestick
	{
		public override string GraphicsResource { get { return base.GraphicsResource + "copper"; } }

		public CopperTallCandlestick(long? id = null)
			: base(id)
		{
		}

		protected override IEmitter CreateDestructionEmitter()
		{
			// Each call builds a new emitter from the two copper debris textures, top piece first
			// and bottom piece second.
			return new CandlestickSprayEmitter(Resources.GetTexture("particle_candlestick_copper_top"), Resources.GetTexture("particle_candlestick_copper_bottom"));
		}
	}
}
