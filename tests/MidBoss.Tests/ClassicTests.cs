/*
 * Tests the classic game's level generation, combat formulas, poison kills, A* pathfinding,
 * possession and stat points through its own classes, with a host whose every member does nothing
 * or returns a fixed value. xUnit builds a new ClassicTests for each test, so the constructor
 * hands fresh Provider objects to Game and Content and resets the player before every test. Tests
 * that depend on rolls first set Rng.Generator, either to a seeded Random or to AlwaysHits.
 * Reachable is a flood fill that the generation test compares against a full count of the floor's
 * walkable tiles.
 */
namespace MidBoss.Tests
{
    // Inside the namespace, so that the classic game's names come before the game's (MidBoss.Engine, MidBoss.Combat).
    using MidBossClassic;
    using MidBossClassic.Cfg;
    using MidBossClassic.Maps;
    using MidBossClassic.Mobs;
    using MidBossClassic.Pathing;
    using MidBossClassic.Skills;
    using Xunit;

    // MidBoss Classic's rules, through its own classes; the host is a minimal in-memory provider.
    public class ClassicTests
    {
        /// <summary>
        /// Every image the provider loads or renders is one of these, 16 by 16 at full opacity.
        /// </summary>
        class Image : IImage
        {
            public int Width { get; set; } = 16;
            public int Height { get; set; } = 16;
            public float Alpha { get; set; } = 1;
        }

        /// <summary>
        /// Screen surface whose drawing calls do nothing; its 16 by 16 size comes from Image.
        /// </summary>
        class Surface : Image, ISurface
        {
            public void Blit(IImage image, POINT position) { }
            public void Blit(IImage image, POINT position, RECT source) { }
            public void Fill(COLOR color, RECT? area = null) { }
        }

        /// <summary>
        /// Plays nothing and reports a length of 0.
        /// </summary>
        class Sound : ISound
        {
            public void Play() { }
            public double GetLength() => 0;
        }

        /// <summary>
        /// Stopped follows Play and Stop, so code that checks it after calling them sees the state
        /// it set; it starts out true.
        /// </summary>
        class Music : IMusic
        {
            public bool Stopped { get; set; } = true;
            public void Play() => Stopped = false;
            public void Stop() => Stopped = true;
            public void SetVolume(int layer, double volume) { }
        }

        /// <summary>
        /// NextDouble always returns 0, the lowest value Random can give, so a check of the form
        /// roll &lt; chance passes whenever the chance is above 0.
        /// </summary>
        class AlwaysHits : Random
        {
            public override double NextDouble() => 0;
        }

        /// <summary>
        /// One object answers every host interface: each sub-provider property returns this, so
        /// font, database table, display and file calls all land on the same instance. GetTicks is
        /// always 0, Exists reports false for every path, and every write, blit and volume call is
        /// dropped.
        /// </summary>
        class Provider : IGameProvider, IContentProvider, IInputProvider, IFontProvider, IFont, IDisplay, IDBProvider, IDBTable, IFileSystemProvider
        {
            public IContentProvider Content => this;
            public IInputProvider Input => this;
            public IFontProvider Font => this;
            public IDBProvider Database => this;
            public IDisplay Display => this;
            public IFileSystemProvider FileSystem => this;
            public ISurface Screen { get; } = new Surface();
            public int StringCompressionLimit => 1000;
            public long GetTicks() => 0;
            public void SetMasterVolume(double volume) { }
            public void SetSoundVolume(double volume) { }
            public void SetMusicVolume(double volume) { }
            public IImage LoadImage(string path) => new Image();
            public ISound LoadSound(string path) => new Sound();
            public IMusic LoadMusic(string path) => new Music();
            /// <summary>
            /// The key code is the Keys value's own number.
            /// </summary>
            public int GetKey(Keys key) => (int)key;
            public IFont LoadFont(string path, int size) => this;
            public IImage Render(string text, bool antialias, COLOR color) => new Image();
            public void SetMode(int width, int height, int scale) { }
            public void CreateNew(string file) { }
            public void Open(string file) { }
            public void Close() { }
            public IDBTable CreateTable(string name) => this;
            public IDBTable GetTable(string name) => this;
            public void Begin() { }
            public void Commit() { }
            public void Insert(int key, string value) { }
            public void Set(int key, string value) { }
            public string GetValue(int key) => "";
            public bool Exists(string path) => false;
            public void Delete(string path) { }
            public string ReadAllText(string path) => "";
            public void WriteAllText(string path, string text) { }
        }

        /// <summary>
        /// Runs before every test because xUnit creates a new instance each time. Game and Content
        /// each get their own Provider, and Engine.Player.Reset then gives every test the same
        /// starting player.
        /// </summary>
        public ClassicTests()
        {
            Game.InitProvider(new Provider());
            Content.InitProvider(new Provider());
            Engine.Player.Reset();
        }

        /// <summary>
        /// Breadth-first flood fill over the eight neighbours of each tile. The start counts as
        /// reached even if it is not walkable. Any other tile is queued only when it is walkable
        /// and not yet seen, so each tile is processed once; the result holds the start and every
        /// tile joined to it.
        /// </summary>
        static List<POINT> Reachable(Level level, POINT from)
        {
            var seen = new HashSet<POINT> { from };
            var queue = new Queue<POINT>(seen);
            while (queue.Count > 0)
            {
                var p = queue.Dequeue();
                for (int dx = -1; dx <= 1; dx++)
                    for (int dy = -1; dy <= 1; dy++)
                    {
                        var n = new POINT(p.X + dx, p.Y + dy);
                        // seen.Add runs only for walkable tiles and returns false for tiles
                        // already seen, which keeps the fill from looping. The 0, 0 offset is the
                        // tile itself and is always rejected as already seen.
                        if (level.GetTile(n.X, n.Y).Walkable && seen.Add(n))
                            queue.Enqueue(n);
                    }
            }
            return seen.ToList();
        }

        [Fact]
        public void GeneratedFirstFloorConnectsEveryRoomAndStartsThePlayerImp()
        {
            // Twenty seeds, with the player reset before each one, so the checks hold across
            // twenty different layouts.
            for (int seed = 0; seed < 20; seed++)
            {
                Rng.Generator = new Random(seed);
                Engine.Player.Reset();
                // Hazard 0 with the flag true; the deeper-floor test passes false. The asserts
                // below expect this call to put the player's Imp on StairsUp.
                var level = Level.Generate(Engine.RoomSize, Engine.FloorWidth, Engine.FloorHeight, 0, true);

                Assert.Equal(Engine.FloorWidth * Engine.FloorHeight, level.Rooms.Count);
                var reachable = Reachable(level, level.StairsUp);
                int walkable = 0;
                for (int x = 0; x < level.TileWidth; x++)
                    for (int y = 0; y < level.TileHeight; y++)
                        if (level.GetTile(x, y).Walkable)
                            walkable++;
                // Equal counts mean the fill from StairsUp reaches every walkable tile, so the
                // floor is one connected region. StairsUp itself is checked below to be a Floor
                // tile.
                Assert.Equal(walkable, reachable.Count);
                Assert.All(level.Rooms, r => Assert.Contains(r.Center, reachable));
                Assert.Equal(TileType.StairsDown, level.GetTile(level.StairsDown.X, level.StairsDown.Y).Type);
                Assert.Equal(TileType.Floor, level.GetTile(level.StairsUp.X, level.StairsUp.Y).Type);

                var imp = Engine.Player.Mobile;
                Assert.IsType<Imp>(imp);
                Assert.Equal(level.StairsUp, imp.Position);
                Assert.Same(imp, level.Mobiles[imp.ID]);
                // Every mobile stands on a walkable tile. The next check counts distinct positions
                // against mobiles, so no two of them share a tile.
                Assert.All(level.Mobiles.Values, m => Assert.True(level.GetTile(m.X, m.Y).Walkable));
                Assert.Equal(level.Mobiles.Count, level.Mobiles.Values.Select(m => m.Position).Distinct().Count());
            }
        }

        [Fact]
        public void DeeperFloorsHaveStairsUpAndTheBossFloorTheBalrogInsteadOfStairsDown()
        {
            // Floor 2 at hazard StartHazard with the flag false. Its MaxHazard is expected one
            // HazardStep higher, it has real up stairs, and neither an Imp nor a Balrog is placed
            // on it.
            var second = Level.Generate(Engine.RoomSize, Engine.FloorWidth, Engine.FloorHeight, Level.StartHazard, false, 2);
            Assert.Equal(TileType.StairsUp, second.GetTile(second.StairsUp.X, second.StairsUp.Y).Type);
            Assert.Equal(Level.StartHazard + Level.HazardStep, second.MaxHazard);
            Assert.DoesNotContain(second.Mobiles.Values, m => m is Imp || m is Balrog);

            // On BossFloor the Balrog stands where the down stairs would be, and that tile is
            // plain Floor.
            var boss = Level.Generate(Engine.RoomSize, Engine.FloorWidth, Engine.FloorHeight, 20, false, Level.BossFloor);
            Assert.IsType<Balrog>(boss.MobileAt(boss.StairsDown.X, boss.StairsDown.Y));
            Assert.Equal(TileType.Floor, boss.GetTile(boss.StairsDown.X, boss.StairsDown.Y).Type);
        }

        [Fact]
        public void APhysicalHitTakesStrengthSquaredOverStrengthPlusConstitution()
        {
            var level = new Level(1, 8, 1, 1);
            var skeleton = new Skeleton(1, 1);   // Str 6
            var rat = new PlagueRat(2, 1);       // Con 1, 5 HP
            level.AddMobile(skeleton);
            level.AddMobile(rat);
            Mobile died = null, killer = null;
            level.OnMobileDeath += (mob, source) => { died = mob; killer = source; };

            int? result;
            // Health is refilled before every attempt, so each try starts at 5 HP. A miss returns
            // 0 and loops again. Each result must equal the health actually lost.
            do
            {
                rat.Health = rat.MaxHealth;
                result = Combat.ResolvePhysicalAttack(skeleton, rat, 1.0);
                Assert.NotNull(result);
                Assert.Equal(rat.MaxHealth - result.Value, rat.Health);
            }
            while (result == 0);
            // round(1.0 * 6 * 6 / (6 + 1)) = 5
            Assert.Equal(5, result);
            // 5 damage on 5 HP leaves exactly 0. The rat dies, OnMobileDeath fires with the
            // skeleton as its source, and the rat leaves the level; attacking it again returns
            // null.
            Assert.Equal(0, rat.Health);
            Assert.True(rat.Dead);
            Assert.Same(rat, died);
            Assert.Same(skeleton, killer);
            Assert.False(level.Mobiles.ContainsKey(rat.ID));
            Assert.Null(Combat.ResolvePhysicalAttack(skeleton, rat, 1.0));

            // fear lowers the attacker's strength by its fear strength: round(1.5 * 4 * 4 / (4 + 1)) = 5
            skeleton.AddCondition("Fear");
            // Fear strength 2 takes the effective Str from 6 to 4 while the rat's Con stays 1: 1.5
            // * 16 = 24, and 24 / 5 = 4.8 rounds to 5.
            skeleton.SetFearStrength(2);
            Assert.Equal(5, Combat.Damage(skeleton.Effective(skeleton.Str), rat.Effective(rat.Con), 1.5));
        }

        [Fact]
        public void ALastPoisonTickThatKillsIsThePoisonersKill()
        {
            var level = new Level(1, 8, 1, 1);
            var skeleton = new Skeleton(1, 1);
            var rat = new PlagueRat(2, 1);
            level.AddMobile(skeleton);
            level.AddMobile(rat);
            Mobile killer = null;
            level.OnMobileDeath += (mob, source) => killer = source;
            rat.AddCondition("Poison");
            // Poison strength equal to the remaining health and a duration of 1 make the single
            // UpdateStatus tick both the last one and the lethal one. The kill is credited to
            // PoisonSource.
            rat.PoisonStrength = rat.Health;
            rat.PoisonDuration = 1;
            rat.PoisonSource = skeleton;

            rat.UpdateStatus();
            Assert.True(rat.Dead);
            Assert.Same(skeleton, killer);
        }

        [Fact]
        public void MagicMissileCastsThreeMissilesOfAThirdScalarEach()
        {
            // Every roll is 0. In the sum below, 0.33 * 1600 = 528, and 528 / 132 is exactly 4, so
            // the three missiles take 12.
            Rng.Generator = new AlwaysHits();
            var liche = new Liche(1, 1);     // Mag 40
            var balrog = new Balrog(2, 1);   // Wil 92, 95 HP

            Combat.ResolveSkill(new MagicMissile(), liche, balrog);
            // three times round(0.33 * 40 * 40 / (40 + 92)) = 3 * 4
            Assert.Equal(balrog.MaxHealth - 12, balrog.Health);
        }

        [Fact]
        public void AStarFindsAPathThroughTheGapInAWall()
        {
            // a wall at x = 5 from y = 0 to y = 8, open below
            GetCellFuncDelegate cells = (x, y, home) => new Cell(x, y, x >= 0 && y >= 0 && x < 10 && y < 12 && (x != 5 || y > 8));
            var path = new AStar(new POINT(2, 2), new POINT(8, 2), cells).Process();

            Assert.NotNull(path);
            Assert.Equal(new POINT(8, 2), path.Last());
            var previous = new POINT(2, 2);
            foreach (var step in path)
            {
                // Every step is exactly one tile away in Chebyshev distance, diagonals included.
                // The first step is measured from the start, so the returned path leaves the start
                // out.
                Assert.True(Math.Max(Math.Abs(step.X - previous.X), Math.Abs(step.Y - previous.Y)) == 1);
                Assert.True(cells(step.X, step.Y, false).Reachable);
                previous = step;
            }
            // The path must cross the wall's column through the open rows.
            Assert.Contains(path, p => p.X == 5 && p.Y > 8);

            // With column 5 closed in every row, no path exists and Process returns null.
            GetCellFuncDelegate sealedOff = (x, y, home) => new Cell(x, y, x >= 0 && y >= 0 && x < 10 && y < 12 && x != 5);
            Assert.Null(new AStar(new POINT(2, 2), new POINT(8, 2), sealedOff).Process());
        }

        [Fact]
        public void KillingAVesselLetsThePlayerPossessItAndDepossessReturnsToTheImp()
        {
            // Seed 3 fixes the generated floor, so First picks the same non-player mobile on every
            // run.
            Rng.Generator = new Random(3);
            var game = new Game();
            game.StartGame();
            var imp = Engine.Player.Mobile;
            var vessel = game.Level.Mobiles.Values.First(m => m != imp);
            // Marks the mobile as a Vessel with the imp as its source; the asserts below expect
            // this to turn its death into a possession offer.
            Combat.InflictCondition(imp, vessel, "Vessel");

            // Damage equal to all of its health: the vessel does not die. The game enters
            // Possession mode with the vessel in PossessPane, and the player's Exp becomes the
            // hazard rating of the vessel's name.
            vessel.TakeDamage(vessel.Health, imp);
            Assert.Equal(Mode.Possession, game.Mode);
            Assert.Same(vessel, game.UI.PossessPane.Mob);
            Assert.False(vessel.Dead);
            Assert.Equal(Engine.Player.GetHazardRating(vessel.GetName()), Engine.Player.Exp);

            // After Possess the vessel is the player's mobile with no AI. Its max health is the
            // smaller of the imp's max and its FormHealth, and it is filled to that. The imp
            // leaves the level, and Depossess is among the vessel's skills.
            game.Possess(vessel);
            Assert.Same(vessel, Engine.Player.Mobile);
            Assert.Null(vessel.AI);
            Assert.Equal(Math.Min(imp.MaxHealth, vessel.FormHealth), vessel.MaxHealth);
            Assert.Equal(vessel.MaxHealth, vessel.Health);
            Assert.False(game.Level.Mobiles.ContainsKey(imp.ID));
            Assert.Contains(vessel.Skills, s => s is Depossess);

            // Depossess cast on the vessel itself makes an Imp the player's mobile on the vessel's
            // tile, and the vessel leaves the level.
            Combat.ResolveSkill(new Depossess(), vessel, vessel);
            Assert.IsType<Imp>(Engine.Player.Mobile);
            Assert.Equal(vessel.Position, Engine.Player.Mobile.Position);
            Assert.False(game.Level.Mobiles.ContainsKey(vessel.ID));
        }

        [Fact]
        public void AStatPointOnHealthRaisesHealthWithMaxHealth()
        {
            Rng.Generator = new Random(3);
            var game = new Game();
            game.StartGame();
            var imp = Engine.Player.Mobile;
            // Placed on the imp's own tile.
            var minotaur = new Minotaur(imp.X, imp.Y);   // 30 HP, more than the imp's 20
            game.Level.AddMobile(minotaur);
            Combat.InflictCondition(imp, minotaur, "Vessel");
            minotaur.TakeDamage(minotaur.Health, imp);
            game.Possess(minotaur);
            // After BeginTurn the minotaur's 30 HP is held at the imp's 20, the same Min cap the
            // possession test checks, and stat points are waiting to be spent.
            game.BeginTurn();
            Assert.Equal(20, minotaur.Health);
            Assert.True(Engine.Player.StatPoints > 0);

            // Opening the stats pane and confirming at once spends a point. The asserts expect it
            // to go to health: max health rises from 20 to 23, and current health follows.
            game.OpenStatsPane(KeyEvent.Down, -1, null);
            game.Confirm(KeyEvent.Down, -1, null);
            Assert.Equal(23, minotaur.MaxHealth);
            Assert.Equal(23, minotaur.Health);
        }
    }
}
