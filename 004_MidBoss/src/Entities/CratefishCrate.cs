/*
 * Crate subclass with a fixed cratefish_crate graphic, no loot tables, and a larger destruction
 * spray of 60 debris weighted toward the particle_crate7 texture. Because the fixed graphic
 * ignores the seed, the inherited Seed setter does not change its look.
 */
using System.Collections.Generic;
using System.Linq;
using MidBoss.Combat;
using MidBoss.Graphics;
using MidBoss.Graphics.Sprites;
using MidBoss.Items;
using MidBoss.Items.LootTables;
using Galsavel.Framework.Xna;
using Galsavel.Framework;
using Microsoft.Xna.Framework;

namespace MidBoss.Entities
{
	[Spawnable("Cratefish crate")]
    public class CratefishCrate : Crate
	{
		public override string GraphicsResource { get { return "cratefish_crate"; } }

        public CratefishCrate(long? id = null)
			: base(id)
		{
			// The base Crate constructor runs first and assigns CrateLoot, so both tables are
			// cleared here afterwards.
			LootTable = null;
            GuaranteedLootTable = null;
		}

        protected override IEmitter CreateDestructionEmitter()
        {
            List<SourceTexture> textures = new List<SourceTexture>
                {
                     Resources.GetTexture("particle_crate0"),
                     Resources.GetTexture("particle_crate1"),
                     Resources.GetTexture("particle_crate2"),
                     Resources.GetTexture("particle_crate3"),
                     Resources.GetTexture("particle_crate4"),
                     Resources.GetTexture("particle_crate5"),
                     Resources.GetTexture("particle_crate6")
                };

            // Seven crate textures plus 7*3 = 21 copies of particle_crate7 give 28 entries; index
            // 7 is the first copy, and 22 of the 28 entries are particle_crate7.
            var emitter = new SprayEmitter(textures.Concat(Enumerable.Repeat(Resources.GetTexture("particle_crate7"), textures.Count*3)).ToArray())
            {
                DebrisCount = 60,
                CratefishTextureIndex = 7
            };

            return emitter;
        }
	}
}
