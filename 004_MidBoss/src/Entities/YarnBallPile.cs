/*
 * A spawnable destructible pile that yields only currency. It always drops currency (chance 1, at
 * least 1 coin). Item drops are turned off by a zero drop chance, zero max drops and a cleared
 * loot table. The lucky-drop chance is three times the base value. Its graphic is one of two
 * variants chosen by the parity of the seed.
 */
using Galsavel.Framework;
using Microsoft.Xna.Framework;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Random;
using MidBoss.GUI;
using MidBoss.Graphics;
using Microsoft.Xna.Framework.Graphics;
using MidBoss.Items;

namespace MidBoss.Entities
{
	[Spawnable("Pile of yarn balls")]
	public class YarnBallPile : DestructibleObject
	{
		public override string GraphicsResource
		{
			get
			{
				return graphicsResource;
			}
		}
		public override double CurrencyDropChance
		{
			get
			{
				return 1;
			}
		}
		public override double LuckyDropChance
		{
			get
			{
				return base.LuckyDropChance * 3;
			}
		}
		public override int MinCurrency
		{
			get
			{
				return 1;
			}
		}
		public override double MaxCurrencyMultiplier
		{
			get
			{
				return 4;
			}
		}
		public override double DropChance
		{
			get
			{
				return 0;
			}
		}
		public override int MaxDrops
		{
			get
			{
				return 0;
			}
		}
		public override int MinCurrencyDropped
		{
			get
			{
				return 1;
			}
		}
		
		private string graphicsResource 
		{
			get
			{
				// The seed's parity picks the variant: seed 7 gives "yarnballs1" and seed 8 gives
				// "yarnballs0".
				return "yarnballs" + (Seed % 2).ToStringInvariant();
			}
		}

		public YarnBallPile(long? id = null) : base(id)
		{
			LootTable = null;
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
				// Sprite is cleared because the resource name above depends on the seed, so the
				// old sprite could show the wrong variant.
				Sprite = null;
			}
		}
	}
}
