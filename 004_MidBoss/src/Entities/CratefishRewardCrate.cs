/*
 * Crate whose drops come from Engine.Player.GetCratefishRewards rather than a loot table. It has
 * no currency drop chance, a centred pivot, a fixed graphic, and a destruction spray of the seven
 * textures crate0 to crate6.
 */
using System.Collections.Generic;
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
	[Spawnable("Cratefish reward crate")]
	public class CratefishRewardCrate : Crate
	{
        public override string GraphicsResource { get { return "cratefish_crate_reward"; } }

        public override double CurrencyDropChance { get { return 0.0; } }

		public CratefishRewardCrate(long? id = null)
            : base(id)
		{
			// Clearing both tables discards the CrateLoot that the base constructor assigned.
			LootTable = null;
            GuaranteedLootTable = null;
			Pivot = PivotPoint.Center;
		}

        protected override IEmitter CreateDestructionEmitter()
        {
            return new SprayEmitter(Resources.GetTexture("particle_crate0"),
                Resources.GetTexture("particle_crate1"),
                Resources.GetTexture("particle_crate2"),
                Resources.GetTexture("particle_crate3"),
                Resources.GetTexture("particle_crate4"),
                Resources.GetTexture("particle_crate5"),
                Resources.GetTexture("particle_crate6"));
        }

        public override IEnumerable<IItem> GenerateLoot()
        {
            return Engine.Player.GetCratefishRewards();
        }

        protected override void DropLoot()
		{
			// Spreads the drops over a 3 by 3 area running from X-1,Y-1 to X+1,Y+1, centred on the
			// crate.
			DropLoot(new Rectangle(X - 1, Y - 1, 3, 3));
		}
	}
}
