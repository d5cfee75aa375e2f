/*
 * Breakable crate that picks one of four sprite variants from its seed, uses CrateLoot as its loot
 * table, and shatters into eight crate particle textures using a randomizer obtained for this
 * entity. It has a 0.15 currency drop chance and half the inherited lucky drop chance. Setting
 * Seed clears the sprite because the graphics name is derived from the seed.
 */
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
	[Spawnable("Crate")]
	public class Crate : DestructibleObject
	{
		public override string GraphicsResource { get { return graphicsResource; } }

		public override double CurrencyDropChance { get { return 0.15f; } }
        public override double LuckyDropChance { get { return base.LuckyDropChance / 2; } }
		public override string BreakSoundAsset { get { return "sound_break_wood"; } }

		/// <summary>
		/// Seed 6 gives "crate2"; non-negative seeds map onto crate0 through crate3.
		/// </summary>
		private string graphicsResource { get { return "crate" + (Seed % 4).ToStringInvariant(); } }

		public Crate(long? id = null)
			: base(id)
		{
			LootTable = new CrateLoot();
		}

        protected override IEmitter CreateDestructionEmitter()
        {
            var emitter = new SprayEmitter(Resources.GetTexture("particle_crate0"),
                Resources.GetTexture("particle_crate1"),
                Resources.GetTexture("particle_crate2"),
                Resources.GetTexture("particle_crate3"),
                Resources.GetTexture("particle_crate4"),
                Resources.GetTexture("particle_crate5"),
                Resources.GetTexture("particle_crate6"),
                Resources.GetTexture("particle_crate7"))
            {
                CratefishTextureIndex = 7
            };

            emitter.CustomRandomizer = Entity.GetRandom(this);

            return emitter;
        }

		public override int Seed
		{
			get
			{
				return base.Seed;
			}
			set
			{
				base.Seed = value;
				Sprite = null;
			}
		}
	}
}
