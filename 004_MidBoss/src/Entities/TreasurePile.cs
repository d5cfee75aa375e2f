/*
 * Destructible treasure object. It drops from the TreasurePile loot table, changes several
 * currency and lucky-drop values, takes one of three sprites from its seed, and bursts into coin
 * and debris particles when broken.
 */
using System.Linq;
using Galsavel.Framework;
using MidBoss.Items.LootTables;
using Galsavel.Framework.Xna;
using MidBoss.Graphics;
using System;
using MidBoss.Items;
using Microsoft.Xna.Framework;
using MidBoss.Combat;
using MidBoss.Entities.Attributes;
using MidBoss.Items.Equipment;
using MidBoss.Attributes;

namespace MidBoss.Entities
{
	[Spawnable("Treasure pile")]
	public class TreasurePile : DestructibleObject
	{
		public override string GraphicsResource
		{
			get { return graphicsResource; }
		}

		/// <summary>
		/// 0.33f is a float literal widened to double, so the value is close to 0.33 but not exact.
		/// </summary>
		public override double CurrencyDropChance { get { return 0.33f; } }
		public override int MinCurrency { get { return 1; } }
		/// <summary>
		/// The base lucky drop chance is scaled by 1.5: 0.1 becomes 0.15.
		/// </summary>
		public override double LuckyDropChance { get { return base.LuckyDropChance * 1.5; } }
		public override double MaxCurrencyMultiplier { get { return 3; } }
		public override string BreakSoundAsset { get { return "sound_break_treasure"; } }

		private string graphicsResource
		{
			get
			{
				// The seed picks the sprite by remainder: seed 7 gives 7 % 3 = 1, so "treasure1".
				return "treasure" + (Seed%3).ToStringInvariant();
			}
		}

		public TreasurePile(long? id = null) : base(id)
		{
			LootTable = new TreasurePileLoot();
		}

		protected override MidBoss.Graphics.IEmitter CreateDestructionEmitter()
		{
			var coinTextures = new SourceTexture[]
			{
				Resources.GetTexture("particle_treasure0"),
				Resources.GetTexture("particle_treasure1"),
				Resources.GetTexture("particle_treasure2")
			};
			var multiplier = 6;

			// Each of the four debris textures is repeated six times. Together with the three coin
			// textures, the array holds 3 + 24 = 27 entries.
			var textures = Enumerable.Repeat(Resources.GetTexture("particle_treasure3"), multiplier)
				.Concat(Enumerable.Repeat(Resources.GetTexture("particle_treasure4"), multiplier))
				.Concat(Enumerable.Repeat(Resources.GetTexture("particle_treasure5"), multiplier))
				.Concat(Enumerable.Repeat(Resources.GetTexture("particle_treasure6"), multiplier));

			// DebrisCount is set to 80 on the emitter.
			return new SprayEmitter(coinTextures.Concat(textures).ToArray())
			{
				DebrisCount = 80
			};
		}

		public override int Seed
		{
			get { return base.Seed; }
			// Sprite is cleared so the old one, built for the previous seed's texture name, is not
			// kept after the seed changes.
			set { base.Seed = value; Sprite = null; }
		}
	}
}
