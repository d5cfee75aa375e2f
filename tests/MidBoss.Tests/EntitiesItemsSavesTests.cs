/*
 * Runs the game's damage formula, melee hits, poison buffs, item bonus rolls, potion naming and
 * save round trips without a graphics device. The constructor sets up the palette, colour profile,
 * entity references and the spawner's reflected entity list. It also registers a blank 16 by 16
 * texture under each art name these objects load, so Spawn can build creatures by name. Tests that
 * change global engine state keep the old value and put it back in a finally block or through
 * SaveFolder. SaveFolder also sends user files to a temporary directory, so a save can be written,
 * then read back after EntityReferences is set up again.
 */
namespace MidBoss.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using Galsavel.Framework.Xna;
    using Galsavel.Framework.Xna.Particles;
    using Microsoft.Xna.Framework;
    using MidBoss.Combat;
    using MidBoss.Entities;
    using MidBoss.Entities.StatusEffects;
    using MidBoss.Environments;
    using MidBoss.Items;
    using MidBoss.PC;
    using Xunit;

    /// <summary>
    /// The game's entities, items and saves at work without a window.
    /// </summary>
    [Collection("MidBoss engine")]
    public class EntitiesItemsSavesTests
    {
        /// <summary>
        /// Runs before every test. A texture name already registered, by an earlier test or by the
        /// game, is left as it is, because AddTexture is reached only when ContainsTexture is
        /// false.
        /// </summary>
        public EntitiesItemsSavesTests()
        {
            Engine.Palette = new Palette(null, 16, 4, 4, 16);
            Engine.Colors = new MidBoss.Graphics.ColorProfile();
            Engine.OtherAnimations = false;
            EntityReferences.Initialize();
            Spawner.ReflectEntities();

            // No graphics device here: the art the game objects ask for is a blank 16 by 16 stand-in.
            var blank = new SourceTexture((SourceTexture)RuntimeHelpers.GetUninitializedObject(typeof(SourceTexture)), new Rectangle(0, 0, 16, 16));
            foreach (var name in new[] { "particle_poison", "itemlabel_background", "item_map_boots_light", "item_map_boots_heavy" })
            {
                if (!Resources.ContainsTexture(name))
                    Resources.AddTexture(name, blank);
            }
        }

        /// <summary>
        /// Builds an entity by name through the spawner; an entity that is not an IMobile throws
        /// InvalidCastException at the cast.
        /// </summary>
        static IMobile Spawn(string name) => (IMobile)Spawner.SpawnEntity(name);

        /// <summary>
        /// Floors the fractional health, so 4.9 reads as 4.
        /// </summary>
        static int Hp(IMobile mobile) => (int)Math.Floor(mobile.Health.Current);

        /// <summary>A Random whose rolls are fixed, to pin the damage formula down.</summary>
        class FixedRandom : Random
        {
            /// <summary>
            /// The value every two-argument Next call returns, limited to the asked range.
            /// </summary>
            readonly int roll;
            public FixedRandom(int roll) { this.roll = roll; }
            /// <summary>
            /// Clamps into min to max - 1, the range Random.Next(min, max) can return. With a range
            /// of 1 to 6, a fixed roll of 50 gives 5. Every other member keeps Random's own
            /// behaviour.
            /// </summary>
            public override int Next(int minValue, int maxValue) => Math.Clamp(roll, minValue, maxValue - 1);
        }

        [Fact]
        public void DamageFormula_ScalesRollTakesDefenseAndReductionAndNeverDropsBelowOne()
        {
            // ((roll * multiplier) - defense) * (1 - reduction), rounded, at least 1
            Assert.Equal(3, BaseAttack.CalculateDamage(new FixedRandom(5), 1, 5, 1.5, 0.5, 2));
            // As in the first case, 5 * 1.5 - 2 = 5.5, halved to 2.75, rounds to 3. Here 10 * 1.0
            // - 2 = 8, with no reduction.
            Assert.Equal(8, BaseAttack.CalculateDamage(new FixedRandom(10), 1, 10, 1.0, 0.0, 2));
            // 1 - 50 is negative, so the result is lifted to the floor of 1.
            Assert.Equal(1, BaseAttack.CalculateDamage(new FixedRandom(1), 1, 5, 1.0, 0.0, 50));
            // Reduction 1.0 removes all 5 points, and the floor of 1 still applies.
            Assert.Equal(1, BaseAttack.CalculateDamage(new FixedRandom(5), 1, 5, 1.0, 1.0, 0));
        }

        [Fact]
        public void MeleeHit_DealsFormulaDamage_AndZeroHealthKills()
        {
            var attacker = Spawn("Rat");
            var victim = Spawn("Rat");
            int before = Hp(victim);

            // Builds the set of every damage value the hit could deal. It runs the formula on each
            // roll from min to max with the multiplier, defense and gear reduction this attacker
            // and victim give. Defense is the victim's Toughness * 0.7, rounded.
            int max = MeleeAttack.GetMaxDamage(attacker, false);
            int min = MeleeAttack.GetMinDamage(attacker, false, max, false);
            double multiplier = BaseAttack.GetDamageMultiplier(attacker, victim, DamageType.Physical);
            int defense = Galsavel.Framework.Calc.Round(victim.Toughness * 0.7);
            double reduction = BaseAttack.GetGearDamageReduction(victim, DamageType.Physical);
            var possible = Enumerable.Range(min, max - min + 1)
                .Select(roll => BaseAttack.CalculateDamage(new FixedRandom(roll), min, max, multiplier, reduction, defense))
                .ToHashSet();

            // With CanCrit off, a critical cannot push damage outside that set. The AccuracyBonus
            // of 10 is expected to make Resolve report a hit.
            var attack = new MeleeAttack(attacker, victim) { CanCrit = false, AccuracyBonus = 10 };
            Assert.True(attack.Resolve());
            int dealt = before - Hp(victim);
            Assert.Contains(dealt, possible);
            Assert.False(victim.IsDead);

            // Dealing the rest of its floored health leaves Current at 0 or below. The creature
            // counts as either dead or still dying.
            victim.TakeDamage(Hp(victim), false, false, DamageType.Physical, default, attacker);
            Assert.True(victim.Health.Current <= 0);
            Assert.True(victim.IsDead || victim.IsDying);
        }

        /// <summary>
        /// A particle system that only keeps its emitters: the real one needs a graphics device for its sprite batch.
        /// </summary>
        static ParticleSystem EmitterOnlyParticleSystem()
        {
            // Created without running a constructor. Only the emitter and particle lists are
            // filled in; every other field stays at its default.
            var system = (ParticleSystem)RuntimeHelpers.GetUninitializedObject(typeof(ParticleSystem));
            typeof(ParticleSystem).GetField("emitters", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(system, new LinkedList<Emitter>());
            typeof(ParticleSystem).GetField("particles", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(system, new LinkedList<Particle>());
            return system;
        }

        [Fact]
        public void Poison_TicksDamageEachTurn_AndExpiresAfterItsDuration()
        {
            var source = Spawn("Rat");
            var victim = Spawn("Rat");
            // The expected damage of one tick: the poison's damage from this source to this
            // victim, after the victim's reduction for Poison damage.
            int perTick = BaseAttack.ApplyDamageReduction(null, victim, Poison.GetDamage(source, victim), DamageType.Poison);
            Assert.True(perTick >= 1);

            var oldParticles = Engine.ParticleSystem;
            // Swapped in for the test; the finally block restores the old system even when an
            // assert fails.
            Engine.ParticleSystem = EmitterOnlyParticleSystem();
            try
            {
                // A two-second poison. Each Tick below advances one second.
                Assert.True(victim.Buffs.Add(new Poison(TimeSpan.FromSeconds(2), source)));
                int before = Hp(victim);

                // One second in, the poison is still there and has dealt exactly one tick.
                victim.Buffs.Tick(TimeSpan.FromSeconds(1));
                Assert.True(victim.Buffs.Contains(typeof(Poison)));
                Assert.Equal(before - perTick, Hp(victim));

                // The second second uses up the duration, and the buff is gone.
                victim.Buffs.Tick(TimeSpan.FromSeconds(1));
                Assert.False(victim.Buffs.Contains(typeof(Poison)));
                int after = Hp(victim);

                // A third tick changes nothing, so the damage stops once the buff expires.
                victim.Buffs.Tick(TimeSpan.FromSeconds(1));
                Assert.Equal(after, Hp(victim));
            }
            finally
            {
                Engine.ParticleSystem = oldParticles;
            }
        }

        [Fact]
        public void Poison_LoadedFromASave_ExpiresWithoutErrorAndIsGone()
        {
            var source = Spawn("Rat");
            var victim = Spawn("Rat");
            var oldParticles = Engine.ParticleSystem;
            Engine.ParticleSystem = EmitterOnlyParticleSystem();
            try
            {
                Assert.True(victim.Buffs.Add(new Poison(TimeSpan.FromSeconds(2), source)));

                // The save writes the creature's buffs and loading reads them into a creature again.
                var loaded = Spawn("Rat");
                // The buffs go through the same XML round trip a save and a load would give them.
                loaded.Buffs.FromXml(victim.Buffs.ToXml());
                Assert.True(loaded.Buffs.Contains(typeof(Poison)));

                // Ticking the whole two seconds at once must not throw; Record.Exception returns
                // null when nothing was thrown.
                Assert.Null(Record.Exception(() => loaded.Buffs.Tick(TimeSpan.FromSeconds(2))));
                Assert.False(loaded.Buffs.Contains(typeof(Poison)));
            }
            finally
            {
                Engine.ParticleSystem = oldParticles;
            }
        }

        /// <summary>
        /// Bounds of a common stat boost at a given hazard. With r = round(hazard * 1.25), min = (1
        /// + r) / 2 in integer division and max is twice that, each at least 1. Hazard 6 gives r =
        /// round(7.5) = 8, so min 4 and max 8; hazard 4 gives r = 5, so min 3 and max 6.
        /// </summary>
        static int StatBoostMin(int hazard) => Math.Max(1, (1 + Galsavel.Framework.Calc.Round(hazard * 1.25)) / 2);
        static int StatBoostMax(int hazard) => Math.Max(1, 2 * ((1 + Galsavel.Framework.Calc.Round(hazard * 1.25)) / 2));

        [Theory]
        [InlineData(ItemRarity.Common)]
        [InlineData(ItemRarity.Uncommon)]
        [InlineData(ItemRarity.Rare)]
        [InlineData(ItemRarity.Epic)]
        public void ItemFactory_RollsAsManyBonusesAsTheRarityAllows_WithinTheirBounds(ItemRarity rarity)
        {
            const int hazard = 6;
            for (int seed = 0; seed < 40; seed++)
            {
                // Heavy boots at hazard 6, rolled with forty seeds for every rarity.
                var bonuses = ItemFactory.CreateBootsBonuses(new Random(seed), rarity, hazard, false, false, Items.Equipment.BootsType.Heavy);

                // One bonus of the item's own rarity, then one a rarity lower for every roll the rarity gives.
                var tiers = bonuses.Bonuses.Select(b => b.Rarity).ToList();
                // One bonus of the item's own rarity plus GetMaxRolls more, none above the item's
                // rarity.
                Assert.Equal(1 + ItemFactory.GetMaxRolls(rarity), tiers.Count);
                Assert.Equal(rarity, tiers[0]);
                Assert.All(tiers, t => Assert.True(t <= rarity));

                // A Common bonus on a rarer item is checked at a hazard raised by the gap between
                // the two rarities' enum values. If Rare sits two values above Common, a Rare
                // item's Common bonus is checked at hazard 8, so r = 10 and the range is 5 to 10.
                foreach (var entry in bonuses.Bonuses.Where(b => b.Rarity == ItemRarity.Common))
                {
                    // A common stat boost rolls between half and all of its hazard's boost.
                    int bonusHazard = hazard + Math.Max(0, (int)rarity - (int)entry.Rarity);
                    // Assert.IsType both checks the type and returns the bonus as
                    // EquipmentAttributeBonus, so its Modifier can be read.
                    var stat = Assert.IsType<EquipmentAttributeBonus>(entry.Bonus);
                    Assert.InRange(stat.Modifier.Value, StatBoostMin(bonusHazard), StatBoostMax(bonusHazard));
                    // Common stat boosts come identified and with no curse.
                    Assert.False(stat.Unidentified);
                    Assert.Equal(CurseSeverity.None, stat.Curse);
                }
            }
        }

        [Fact]
        public void ItemFactory_CreatesACommonItemOfItsRarityAndHazard()
        {
            const int hazard = 4;
            for (int seed = 0; seed < 20; seed++)
            {
                // A common boots template at hazard 4. Each item must be Common, have hazard 4,
                // and carry a single bonus between 3 and 6.
                var item = ItemFactory.CreateEquipment(new Random(seed), new Items.Equipment.Randomized.RandomCommonBoots(), hazard, false, false);
                Assert.Equal(ItemRarity.Common, item.RarityCategory);
                Assert.Equal(hazard, item.Hazard);
                var stat = Assert.IsType<EquipmentAttributeBonus>(Assert.Single(item.Bonuses));
                Assert.InRange(stat.Modifier.Value, StatBoostMin(hazard), StatBoostMax(hazard));
            }
        }

        [Fact]
        public void Potion_WithPotionDiscoveryOff_IsCalledByItsRealName()
        {
            bool oldDiscovery = Engine.PotionDiscovery;
            var oldKnown = Engine.KnownPotions;
            try
            {
                // With discovery off and a fresh PotionKnowledge that knows no potion yet, the
                // display name must still be the real one.
                Engine.PotionDiscovery = false;
                Engine.KnownPotions = new PotionKnowledge();
                var potion = (IItem)Spawner.SpawnEntity("Mana Potion");
                Assert.Equal("Mana Potion", potion.DisplayName);
            }
            finally
            {
                Engine.PotionDiscovery = oldDiscovery;
                Engine.KnownPotions = oldKnown;
            }
        }

        [Fact]
        public void SaveFile_WrittenAndLoadedBack_GivesTheSameFloorAndPlayer()
        {
            // Disposing the folder restores the engine statics and removes the files even when an
            // assert fails.
            using (var folder = new SaveFolder())
            {
                const int floor = 3;
                // A save with no file name; SaveFolder sends what it writes to the temporary
                // directory as save.zip.
                var save = new SaveFile(null);
                var level = new Level(floor);
                level.CreateTiles(6, 5);
                level.BaseHazard = 7;
                save.Levels[floor] = level;

                var player = save.Player;
                // The save's own player becomes the engine's player for this run; SaveFolder puts
                // the old one back.
                Engine.Player = player;
                var imp = (IMobile)Spawner.SpawnEntity("Imp", level, 2, 3);
                player.Mobile = imp;
                player.Floor = floor;
                player.Currency = 42;
                player.StatPoints = 5;
                // Three experience points, expected back exactly as Experience after the load.
                player.GainExperience(3);
                var boots = ItemFactory.CreateEquipment(new Random(7), new Items.Equipment.Randomized.RandomCommonBoots(), 4, false, false);
                Assert.True(player.Inventory.Add(boots));

                // StartSave, then FinishSave, in that order, writes save.zip into the folder.
                save.StartSave();
                save.FinishSave();
                Assert.True(File.Exists(Path.Combine(folder.Dir, "save.zip")));

                // A fresh game reads it back.
                EntityReferences.Initialize();
                // The file is opened by the name the save wrote. Load, then OnFinishLoad, reads it
                // back the way a fresh game does.
                var loaded = new SaveFile("save.zip");
                loaded.Load();
                loaded.OnFinishLoad();

                Assert.True(loaded.Levels.ContainsKey(floor));
                var loadedLevel = loaded.Levels[floor];
                Assert.Equal(floor, loadedLevel.Floor);
                Assert.Equal(6, loadedLevel.TileWidth);
                Assert.Equal(5, loadedLevel.TileHeight);
                Assert.Equal(7, loadedLevel.BaseHazard);

                var again = loaded.Player;
                Assert.Equal(floor, again.Floor);
                Assert.Equal(42, again.Currency);
                Assert.Equal(5, again.StatPoints);
                Assert.Equal(3, again.Experience);
                Assert.NotNull(again.Mobile);
                // The loaded player is compared with the saved one by ID, type and position, not
                // by reference.
                Assert.Equal(imp.ID, again.Mobile.ID);
                Assert.Equal(imp.GetType(), again.Mobile.GetType());
                Assert.Equal(new Point(2, 3), again.Mobile.Position);
                // Form names must match, in the same order.
                Assert.Equal(player.Forms.Select(f => f.FormName), again.Forms.Select(f => f.FormName));
                var loadedBoots = again.Inventory.OfType<IEquippable>().Single();
                Assert.Equal(boots.ID, loadedBoots.ID);
                Assert.Equal(boots.Name, loadedBoots.Name);
                Assert.Equal(boots.Bonuses.Count(), loadedBoots.Bonuses.Count());
            }
        }

        [Fact]
        public void SaveFile_WhosePlayerVisitedFloor12_LoadsBackWithTheLichRoomsTiles()
        {
            using (new SaveFolder())
            {
                // Floor 12 as LichLevelRoom leaves it: the first room's tiles, a list of points, in its meta.
                var save = new SaveFile(null);
                // A LichLevel whose meta holds the first room's tiles as a List of points, under
                // the key LichLevelRoom uses.
                var level = new LichLevel(12);
                level.CreateTiles(6, 5);
                var room1Tiles = new List<Point> { new Point(1, 2), new Point(2, 2) };
                level.Meta["room1Tiles"] = room1Tiles;
                save.Levels[12] = level;
                Engine.Player = save.Player;
                save.Player.Mobile = (IMobile)Spawner.SpawnEntity("Imp", level, 2, 3);
                save.Player.Floor = 12;
                save.StartSave();
                save.FinishSave();

                EntityReferences.Initialize();
                var loaded = new SaveFile("save.zip");
                loaded.Load();
                loaded.OnFinishLoad();

                var lich = Assert.IsType<LichLevel>(loaded.Levels[12]);
                // The loaded meta value is cast to IEnumerable<Point> and compared point by point
                // with the saved list.
                Assert.Equal(room1Tiles, (IEnumerable<Point>)lich.Meta["room1Tiles"]);
                Assert.Equal(12, loaded.Player.Floor);
            }
        }

        /// <summary>
        /// The user files in a new folder and a new run's potion lore and kill list, as the run's start sets them,
        /// for a save written and read back; the game's statics are put back when it is disposed.
        /// </summary>
        sealed class SaveFolder : IDisposable
        {
            /// <summary>
            /// A new folder for each SaveFolder; the N format gives the GUID as 32 hex digits with
            /// no hyphens.
            /// </summary>
            public readonly string Dir = Path.Combine(Path.GetTempPath(), "midboss-save-" + Guid.NewGuid().ToString("N"));
            /// <summary>
            /// Field initialisers run before the constructor body, so these fields hold the
            /// engine's values from before SaveFolder changes them.
            /// </summary>
            readonly string oldOverride = Engine.UserFileOverridePath;
            readonly Player oldPlayer = Engine.Player;
            readonly bool oldGlobal = Engine.Settings.CountsTowardsGlobalStats;
            readonly Galsavel.Framework.Networking.VersionInfo oldVersion = Engine.Version;

            public SaveFolder()
            {
                Directory.CreateDirectory(Dir);
                Engine.Settings.CountsTowardsGlobalStats = false; // no global statistics file in a test
                Engine.PotionColors = new PotionRandomizer();
                Engine.PotionLabels = new PotionRandomizer();
                Engine.KnownPotions = new PotionKnowledge();
                Engine.KilledMobs = new List<string> { "Rat" };
                Engine.Version = new Galsavel.Framework.Networking.VersionInfo(1, 3, 0); // version.txt's part at start-up
                // From here on, user files are read from and written to the temporary folder.
                Engine.UserFileOverridePath = Dir;
            }

            /// <summary>
            /// Puts back the four values kept when the folder was created. An IOException from the
            /// recursive delete is ignored, so a folder still in use is left behind instead of
            /// failing the test.
            /// </summary>
            public void Dispose()
            {
                Engine.UserFileOverridePath = oldOverride;
                Engine.Player = oldPlayer;
                Engine.Settings.CountsTowardsGlobalStats = oldGlobal;
                Engine.Version = oldVersion;
                try { Directory.Delete(Dir, true); } catch (IOException) { }
            }
        }
    }
}
