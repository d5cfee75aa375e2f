/*
 * Fills an ordinary room. CreateContent may add one chest cluster and, when enabled, weapon racks
 * and armor stands. Decorate may add candlesticks when enabled and always adds crates scaled to
 * the floor area.
 */
using System;

namespace MidBoss.Environments
{
	public class StandardRoom : BaseRoom
	{
		public const double DefaultChestChance = 0.33;
		public const double DefaultSilverChestChance = 0.25;
		const double weaponRackChance = 0.05;
		const double armorStandChance = 0.05;
		bool spawnNonChestDeco = false;
		bool spawnNonChestContainers = false;
		
		public StandardRoom(Level parent, LevelGenerator generator, int x, int y, bool spawnNonChestDeco = false, bool spawnNonChestContainers = false)
			: base(parent, generator, x, y)
		{
			this.spawnNonChestDeco = spawnNonChestDeco;
			this.spawnNonChestContainers = spawnNonChestContainers;
		}

		public double ChestChance = DefaultChestChance;
		public double SilverChestChance = DefaultSilverChestChance;

		public override void CreateContent()
		{
			base.CreateContent();

			// A chest cluster appears with chance ChestChance, and SilverChestChance of those are
			// ornate, so with the defaults about 8% of rooms get an ornate chest.
			if (Random.NextDouble() < ChestChance)
				SpawnClusters(Random.NextDouble() < SilverChestChance ? typeof(OrnateChestCluster) : typeof(PlainChestCluster), 1);
			if (spawnNonChestContainers && Random.NextDouble() < weaponRackChance)
				SpawnClusters(typeof(WeaponRackCluster), 1);
			if (spawnNonChestContainers && Random.NextDouble() < armorStandChance)
				SpawnClusters(typeof(ArmorStandCluster), 1);
		}

		public override void Decorate()
		{
			if (spawnNonChestDeco)
			{
				var total = 0;
				// Each extra candlestick needs one more coin flip, capped at 4, so half of these
				// rooms get none and 1 in 16 get 4.
				while (Random.NextDouble() < 0.5 && total < 4)
					total++;
				if (total > 0)
				{
					var royalChest = false;
					object obj;
					// Candlesticks are gold only in the room whose X, Y equals the stored royal
					// chest position; a missing key or a value that is not a Point gives copper.
					if (parent.Generator.Data.TryGetValue("royal chest position", out obj))
					{
						var actual = obj as Microsoft.Xna.Framework.Point?;
						royalChest = actual != null && actual.Value == new Microsoft.Xna.Framework.Point(X, Y);
					}
					SpawnClusters(royalChest ? typeof(GoldTallCandlestickCluster) : typeof(CopperTallCandlestickCluster), Random, total);
				}
			}
			// A 9 by 7 floor gives ceil(63 / 40) = 2 crate clusters; Math.Max keeps the count at
			// least 1 even for an empty floor.
			SpawnClusters(typeof(CrateCluster), Random, (int)Math.Ceiling(Math.Max(floorPlan.Width * floorPlan.Height, 1) / 40d));
		}
	}
}
