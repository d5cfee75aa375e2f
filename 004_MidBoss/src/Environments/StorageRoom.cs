/*
 * Fills storage rooms and defines the wall-anchored rack and stand clusters they use.
 * CreateContent runs the base content, then CreateStorageContent carpets the floor and lays the
 * nullable public overrides over the default numbers. It then spawns, in order, bookshelves with
 * tomes, copper chests, silver chests, weapon racks and armor stands. Each chest, rack and stand
 * group is a guaranteed count followed by chance-driven extras up to a cap. Decorate guarantees
 * one candlestick cluster, then spawns a filler cluster type in a number that grows with floor
 * area.
 */
using MidBoss.Entities;
using Galsavel.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace MidBoss.Environments
{
    /// <summary>
    /// Places one weapon rack, preferring a wall anchor.
    /// </summary>
    public class WeaponRackCluster : SimpleCluster
    {
        public WeaponRackCluster(BaseRoom room, Point position) : base(room, position, ClusterAnchor.Wall, AnchorBehavior.PreferAnchor, "Weapon rack") {
        }
    }

    public class ArmorStandCluster : SimpleCluster
    {
        public ArmorStandCluster(BaseRoom room, Point position) : base(room, position, ClusterAnchor.Wall, AnchorBehavior.PreferAnchor, "Armor stand")
        {
        }
    }

    public class StorageRoom : BaseRoom
    {
        /// <summary>
        /// A nullable field left null keeps the value CreateStorageContent was called with, and a
        /// set value replaces it. The bookshelf chance has no such override.
        /// </summary>
        public int? CopperChests = null;
        public int? MaxCopperChests = null;
        public int? SilverChests = null;
        public int? MaxSilverChests = null;
        
        public int? TomeCount = null;
        public double? TomeChance = null;
        public int? MaxRandomTomes = null;

        public int? MaxWeaponRacks = null;
        public int? MaxArmorStands = null;
        public int? WeaponRacks = null;
        public int? ArmorStands = null;
        public double? WeaponRackChance = null;
        public double? ArmorStandChance = null;

        public StorageRoom(Level parent, LevelGenerator generator, int x, int y) : base(parent, generator, x, y)
        {
        }
        
        public override void CreateContent()
        {
            base.CreateContent();
            CreateStorageContent();
        }

        protected virtual void CreateStorageContent()
        {
            // Defaults: a 30% chance of shelves, no guaranteed tomes with at most one 50% extra,
            // one copper chest with a second possible, no silver chests, and racks and stands each
            // with no guaranteed count and a 10% chance of one.
            CreateStorageContent(0.3, 0, 0.5, 1, 1, 2, 0, 0, 0.1, 0, 1, 0.1, 0, 1);
        }

        protected void CreateStorageContent(double shelvesChance, int tomeCount, double tomeChance, int maxRandomTomes, int copperChests, int maxCopperChests,
            int silverChests, int maxSilverChests, double weaponRackChance, int weaponRacks, int maxWeaponRacks, double armorStandChance,
            int armorStands, int maxArmorStands)
        {
            // A storage room is just some bookshelves, chests, racks and stands
            Fill(new Rectangle(floorPlan.X, floorPlan.Y, floorPlan.Width, floorPlan.Height), TileType.Floor, TileGraphic.CarpetBrick);
            
            // Use overridden values where given
            tomeCount = TomeCount.HasValue ? TomeCount.Value : tomeCount;
            tomeChance = TomeChance.HasValue ? TomeChance.Value : tomeChance;
            maxRandomTomes = MaxRandomTomes.HasValue ? MaxRandomTomes.Value : maxRandomTomes;

            copperChests = CopperChests.HasValue ? CopperChests.Value : copperChests;
            maxCopperChests = MaxCopperChests.HasValue ? MaxCopperChests.Value : maxCopperChests;

            silverChests = SilverChests.HasValue ? SilverChests.Value : silverChests;
            maxSilverChests = MaxSilverChests.HasValue ? MaxSilverChests.Value : maxSilverChests;

            weaponRackChance = WeaponRackChance.HasValue ? WeaponRackChance.Value : weaponRackChance;
            weaponRacks = WeaponRacks.HasValue ? WeaponRacks.Value : weaponRacks;
            maxWeaponRacks = MaxWeaponRacks.HasValue ? MaxWeaponRacks.Value : maxWeaponRacks;

            armorStandChance = ArmorStandChance.HasValue ? ArmorStandChance.Value : armorStandChance;
            armorStands = ArmorStands.HasValue ? ArmorStands.Value : armorStands;
            maxArmorStands = MaxArmorStands.HasValue ? MaxArmorStands.Value : maxArmorStands;

            // Bookshelves first
            if (Random.NextDouble() < shelvesChance)
            {
                List<Bookshelf> shelves = new List<Bookshelf>();
                BookshelfCluster bc;

                foreach (var cluster in SpawnClusters(typeof(BookshelfCluster), 1))
                {
                    bc = cluster as BookshelfCluster;

                    if (bc != null)
                        shelves.AddRange(bc.Shelves);
                }

                // Add tomes
                if (tomeChance > 0)
                {
                    int i;
                    // Counts consecutive successful rolls, stopping at the first failure or at
                    // maxRandomTomes. With the defaults 0.5 and 1, this adds one tome half the
                    // time.
                    for (i = 0; i < maxRandomTomes && Random.NextDouble() < tomeChance; i++) { }
                    tomeCount += i;
                }

                // Fill the shelves with tomes in a semi-random fashion
                for (int i = 0; i < tomeCount; i++)
                {
                    // Shelves are drawn without replacement, so each shelf gets at most one tome,
                    // and tomes beyond the shelf count are not placed.
                    if (shelves.Count < 1) break;

                    int ind = Random.Next(shelves.Count);
                    Bookshelf target = shelves[ind];
                    shelves.RemoveAt(ind);

                    target.HasTome = true;
                }
            }
            
            // Spawn the guaranteed copper chests, and then spawn more with a 33% chance each
            if (copperChests > 0) SpawnClusters(typeof(PlainChestCluster), copperChests);

            // The counter includes the guaranteed chests, so the cap bounds the total. With 1
            // guaranteed and a cap of 2, there is a 33% chance of a second chest; if the
            // guaranteed count already meets the cap, no extras are rolled.
            while (Random.NextDouble() < 0.33 && copperChests < maxCopperChests)
            {
                SpawnClusters(typeof(PlainChestCluster), 1);
                copperChests++;
            }

            // Spawn silver chests
            if (silverChests > 0) SpawnClusters(typeof(OrnateChestCluster), silverChests);

            while (Random.NextDouble() < 0.33 && silverChests < maxSilverChests)
            {
                SpawnClusters(typeof(OrnateChestCluster), 1);
                silverChests++;
            }
            
            // Spawn weapon racks
            if (weaponRacks > 0) SpawnClusters(typeof(WeaponRackCluster), weaponRacks);

            // Same guaranteed-then-extras pattern as the chests, but rolled with the configurable
            // chance instead of 33%.
            while (Random.NextDouble() < weaponRackChance && weaponRacks < maxWeaponRacks)
            {
                SpawnClusters(typeof(WeaponRackCluster), 1);
                weaponRacks++;
            }

            // Spawn armor stands
            if (armorStands > 0) SpawnClusters(typeof(ArmorStandCluster), armorStands);

            while (Random.NextDouble() < armorStandChance && armorStands < maxArmorStands)
            {
                SpawnClusters(typeof(ArmorStandCluster), 1);
                armorStands++;
            }
        }

        public override void Decorate()
        {
            Decorate(typeof(CrateCluster), 3);
        }

        protected virtual void Decorate(Type clusterType, int baseCount)
        {
            // Guarantee a candlestick cluster
            SpawnClusters(typeof(CopperTallCandlestickCluster), 1);

            // Setup spawn rates
            int baseRate = baseCount;
            // Allows one cluster per 40 tiles of floor, rounded up; the area is raised to at least
            // 1, so maxRate is at least 1.
            int maxRate = (int)Math.Ceiling(Math.Max(floorPlan.Width * floorPlan.Height, 1) / 40.0);
            int maxRandomRate = (int)Math.Ceiling(maxRate / 1.5);
            // minRate is the part of maxRate that always spawns; the remaining maxRandomRate is
            // rolled.
            int minRate = maxRate - maxRandomRate;

            // Simplify spawning
            int num = baseRate + minRate + (maxRandomRate > 0 ? Random.Next(maxRandomRate) : 0);
            // Example: a 12x10 floor gives area 120, maxRate 3, maxRandomRate ceil(2) = 2 and
            // minRate 1, so the default crate count is 3 + 1 plus the result of Random.Next(2).
            SpawnClusters(clusterType, num);
        }
    }
}
