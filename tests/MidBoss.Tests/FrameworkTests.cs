/*
 * Tests of the framework's separate pieces: XML round trips for plain values and for a random
 * generator's state, file saving that falls back to an earlier good copy, A* on a character grid,
 * rectangle packing, easing durations, random number ranges and keyboard combinations. Each test
 * builds its own objects, except the slider test, which uses the game shared through the Graphics
 * collection and removes what it adds.
 */
using System.Xml.Linq;
using Galsavel.Framework.AI.AStar;
using Galsavel.Framework.Collections;
using Galsavel.Framework.Easing;
using Galsavel.Framework.Integration;
using Galsavel.Framework.Time;
using Galsavel.Framework.Xml;
using Galsavel.Framework.Xna;
using Galsavel.Framework.Xna.GUI.Widgets;
using Galsavel.Framework.Xna.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Xorshift = Galsavel.Framework.Random.Xorshift;
using MersenneTwister = Galsavel.Framework.Random.MersenneTwister;

namespace MidBoss.Tests
{
    public class FrameworkTests
    {
        [Fact]
        public void DataWrittenToXmlParsesBackToTheSameValue()
        {
            // The values mix primitives, a string containing bracket and angle-bracket characters,
            // negative components, a TimeSpan and a named colour, so each kind has to survive
            // being written as XML text.
            var values = new object[]
            {
                42, 1.5f, 2.25, true, "text [with] <markup>", new Vector3D(1.5, -2, 3.25), new Vector2D(0.5, 4),
                new Point(3, -4), new Rectangle(1, 2, 30, 40), TimeSpan.FromSeconds(90), Color.CornflowerBlue
            };
            foreach (object value in values)
            {
                XElement xml = XmlHelper.DataToXml(value, "v");
                KeyValuePair<string, object> parsed = xml.Parse();
                object result = parsed.Value;
                // Parsing gives back the framework's own Pnt, Rect and Colour types for XNA Point,
                // Rectangle and Color, so they are converted back before Assert.Equal compares
                // them with the originals.
                if (result is Pnt p)
                    result = (Point)p;
                if (result is Rect r)
                    result = (Rectangle)r;
                if (result is Colour c)
                    result = (Color)c;
                Assert.Equal("v", parsed.Key);
                Assert.Equal(value, result);
            }
        }

        [Fact]
        public void XorshiftSavedToXmlGoesOnWithTheSameNumbers()
        {
            // Five draws are made first so the saved state is not the seed's starting state; the
            // restored copy must then match the original for 20 further draws.
            var random = new Xorshift(1234);
            for (int i = 0; i < 5; i++)
                random.Next();
            Xorshift restored = new Xorshift().FromXml(random.ToXml());
            for (int i = 0; i < 20; i++)
                Assert.Equal(random.Next(), restored.Next());
        }

        [Fact]
        public void SafeSaveFallsBackToTheLastGoodFileWhenTheSaveIsBroken()
        {
            // A new GUID-named folder keeps each run's files apart; the finally block removes it
            // even when an assertion fails.
            string dir = Path.Combine(Path.GetTempPath(), "midboss-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string file = Path.Combine(dir, "save.xml");
                XmlFile.SaveToFile(file, new XElement("Save", new XAttribute("turn", 1)));
                XmlFile.SaveToFile(file, new XElement("Save", new XAttribute("turn", 2)));
                Assert.Equal("2", XmlFile.LoadFromFile(file).Element("Save").Attribute("turn").Value);

                // The main file is cut off in the middle of a tag, and LoadFromFile is expected to
                // return turn 1, the save made before the broken one.
                File.WriteAllText(file, "<XmlFile><Save turn=");
                Assert.Equal("1", XmlFile.LoadFromFile(file).Element("Save").Attribute("turn").Value);
                // A file that does not exist is expected to load as null rather than throw.
                Assert.Null(XmlFile.LoadFromFile(Path.Combine(dir, "missing.xml")));

                // Two saves not put in place leave their temporary files, numbered in turn: the newer is read
                XmlFile.SaveToFile(file, new XElement("Save", new XAttribute("turn", 3)));
                // Each copy is taken straight after its save, so save_tmp.xml holds turn 3 and
                // save_tmp1.xml holds turn 4.
                File.Copy(file, Path.Combine(dir, "save_tmp.xml"));
                XmlFile.SaveToFile(file, new XElement("Save", new XAttribute("turn", 4)));
                File.Copy(file, Path.Combine(dir, "save_tmp1.xml"));
                File.WriteAllText(file, "<XmlFile><Save turn=");
                Assert.Equal("4", XmlFile.LoadFromFile(file).Element("Save").Attribute("turn").Value);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// A walkable map given as strings, where '#' is a wall, X is the column and Y is the row.
        /// </summary>
        private class Grid : IGridProvider
        {
            private readonly string[] rows;

            public Grid(params string[] rows)
            {
                this.rows = rows;
            }

            public bool OutOfBounds(GridNode node)
            {
                // The width comes from the first row, so all rows are expected to be the same
                // length.
                return node.Y < 0 || node.Y >= rows.Length || node.X < 0 || node.X >= rows[0].Length;
            }

            public bool Traversable(GridNode node)
            {
                return rows[node.Y][node.X] != '#';
            }

            /// <summary>
            /// Example: the step from (1,0) to (0,1) in the first grid checks rows[0][0], which is
            /// '.', and rows[1][1], which is '#', so the diagonal is refused.
            /// </summary>
            public bool Reachable(GridNode node, Pnt from)
            {
                // No cutting corners past a wall.
                return rows[from.Y][node.X] != '#' && rows[node.Y][from.X] != '#';
            }

            public bool IsWall(int x, int y)
            {
                return rows[y][x] == '#';
            }
        }

        [Fact]
        public void AStarWalksAroundWallsWithoutCuttingCorners()
        {
            // The start (0,2) is at the left of row 2 and the goal (4,4) is at the bottom right;
            // the walls force a path around them.
            var grid = new Grid(
                ".....",
                ".###.",
                "...#.",
                "##.#.",
                "..#..");
            var path = new AStar(new GridNode(0, 2, grid), new GridNode(4, 4, grid)).Run().Cast<GridNode>().ToList();

            Assert.NotEmpty(path);
            Assert.Equal(new Point(4, 4), new Point(path[^1].X, path[^1].Y));
            var previous = new Point(0, 2);
            // Each step is checked against the one before it, starting from the start cell: it
            // must not be a wall, must be at most one cell away on each axis, and neither corner
            // cell beside a diagonal may be a wall.
            foreach (GridNode step in path)
            {
                Assert.False(grid.IsWall(step.X, step.Y));
                Assert.True(Math.Abs(step.X - previous.X) <= 1 && Math.Abs(step.Y - previous.Y) <= 1);
                Assert.False(grid.IsWall(step.X, previous.Y) || grid.IsWall(previous.X, step.Y));
                previous = new Point(step.X, step.Y);
            }

            // The start corner (0,0)–(1,1) is closed in by column 2 and row 2, and the diagonal
            // from (1,1) to (2,2) lands on a wall, so no path can reach (4,0).
            var walledIn = new Grid(
                "..#..",
                "..#..",
                "###..");
            Assert.Empty(new AStar(new GridNode(0, 0, walledIn), new GridNode(4, 0, walledIn)).Run());
        }

        [Fact]
        public void RectanglePackerPlacesEveryItemInsideWithoutOverlaps()
        {
            var items = new List<Rectangle>
            {
                new Rectangle(0, 0, 30, 20), new Rectangle(0, 0, 10, 40), new Rectangle(0, 0, 25, 25),
                new Rectangle(0, 0, 60, 10), new Rectangle(0, 0, 15, 15), new Rectangle(0, 0, 20, 5)
            };
            // The packer only sets positions: the results come back in input order with the same
            // sizes, which is why the checks below pair them up by index.
            List<Rectangle> packed = new RectanglePacker(64, 128, items).Pack();

            Assert.Equal(items.Count, packed.Count);
            for (int i = 0; i < packed.Count; i++)
            {
                Assert.Equal(items[i].Size, packed[i].Size);
                Assert.True(new Rectangle(0, 0, 64, 128).Contains(packed[i]));
                for (int j = i + 1; j < packed.Count; j++)
                    Assert.False(packed[i].Intersects(packed[j]), packed[i] + " overlaps " + packed[j]);
            }

            // The items cover 600+400+625+600+225+100 = 2550 units of area, but 64×32 is only
            // 2048, so packing them cannot succeed.
            Assert.Null(new RectanglePacker(64, 32, items).Pack());
            // Here the total area fits easily, but the 20-wide item is wider than the 16-wide bin,
            // so the result is again null.
            Assert.Null(new RectanglePacker(16, 64, new List<Rectangle> { new Rectangle(0, 0, 20, 5), new Rectangle(0, 0, 10, 5) }).Pack());
        }

        [Fact]
        public void EasedDurationsRunFromZeroToOneAndMeetHalfwayWhenInOut()
        {
            // Each factory takes the mode, so every easing is built once for each EaseMode value.
            var eases = new Func<EaseMode, IEasing>[]
            {
                m => new SineEase(m), m => new QuadraticEase(m), m => new CubicEase(m), m => new CircleEase(m),
                m => new ExponentialEase(5, m), m => new PowerEase(4, m), m => new BackEase(0.3, m), m => new BounceEase(3, 2.5, m)
            };
            foreach (var create in eases)
            {
                foreach (EaseMode mode in Enum.GetValues<EaseMode>())
                {
                    // Each Duration is two seconds long; its Modifier is expected to be 0 at the
                    // start, and to be 1 with Ended set after five seconds, well past the end.
                    var duration = new Duration(TimeSpan.FromSeconds(2), create(mode));
                    Assert.Equal(0f, duration.Modifier, 4);
                    duration.SetElapsed(TimeSpan.FromSeconds(5));
                    Assert.Equal(1f, duration.Modifier, 4);
                    Assert.True(duration.Ended);
                }
                // The third argument starts this duration one second into its two, and an InOut
                // curve is expected to sit at 0.5 there.
                var inOut = new Duration(TimeSpan.FromSeconds(2), create(EaseMode.InOut), TimeSpan.FromSeconds(1));
                Assert.Equal(0.5f, inOut.Modifier, 4);
            }
        }

        [Fact]
        public void RandomNumbersStayInTheirRangesAndRepeatForASeed()
        {
            // Both generators derive from System.Random, so the same range checks apply to each of
            // them.
            var generators = new Func<int, System.Random>[] { seed => new Xorshift(seed), seed => new MersenneTwister(seed) };
            foreach (var create in generators)
            {
                System.Random random = create(987654321);
                for (int i = 0; i < 20000; i++)
                {
                    double d = random.NextDouble();
                    // The upper bounds are exclusive as in System.Random: doubles stay below 1,
                    // Next() stays below int.MaxValue, Next(7) gives 0–6, and Next(-3,3) gives -3
                    // to 2.
                    Assert.InRange(d, 0.0, 0.9999999999);
                    Assert.InRange(random.Next(), 0, int.MaxValue - 1);
                    Assert.InRange(random.Next(7), 0, 6);
                    Assert.InRange(random.Next(-3, 3), -3, 2);
                }
                // Seed 42 must give the same ten numbers twice, and the neighbouring seed 43 must
                // give a different ten.
                System.Random a = create(42), b = create(42), c = create(43);
                int[] first = Enumerable.Range(0, 10).Select(_ => a.Next()).ToArray();
                Assert.Equal(first, Enumerable.Range(0, 10).Select(_ => b.Next()).ToArray());
                Assert.NotEqual(first, Enumerable.Range(0, 10).Select(_ => c.Next()).ToArray());
            }
        }

        [Fact]
        public void KeyCombinationsFireOnTheirEventModifiersAndCursor()
        {
            var input = new InputHandler(TimeSpan.FromMilliseconds(300));
            var fired = new List<string>();
            input.Bind(Keys.A, 0, KeyboardEvent.TAP_DOWN, (t, combi, info, type) => fired.Add("A down"));
            input.Bind(Keys.A, 0, KeyboardEvent.TAP_UP, (t, combi, info, type) => fired.Add("A up"));
            input.Bind(Keys.S, 0, KeyboardEvent.TAP_DOWN, (t, combi, info, type) => fired.Add("ctrl S"), control: true);
            // The D binding belongs to cursor 2, so the first two frames, sent with cursor 1, are
            // expected to give nothing, and the two with cursor 2 give "D held" twice.
            input.Bind(Keys.D, 2, KeyboardEvent.HOLD_DOWN, (t, combi, info, type) => fired.Add("D held"));

            void Frame(int cursor, params Keys[] keys)
            {
                input.Keyboard.HandleEvents(TimeSpan.Zero, cursor, true, new KeyboardState(keys));
            }

            Frame(1, Keys.A);
            Frame(1, Keys.A);
            Frame(1);
            Assert.Equal(new[] { "A down", "A up" }, fired);

            fired.Clear();
            Frame(1, Keys.S);
            Frame(1);
            // S alone does not fire the control binding; after a frame with it released, S pressed
            // together with LeftControl does.
            Frame(1, Keys.LeftControl, Keys.S);
            Assert.Equal(new[] { "ctrl S" }, fired);

            fired.Clear();
            Frame(1, Keys.D);
            Frame(1, Keys.D);
            Frame(2, Keys.D);
            Frame(2, Keys.D);
            Assert.Equal(new[] { "D held", "D held" }, fired);

            fired.Clear();
            // While the keyboard is paused, a release followed by a new press of A is expected to
            // fire nothing.
            input.Keyboard.Paused = true;
            Frame(1);
            Frame(1, Keys.A);
            Assert.Empty(fired);
        }
    }

    /// <summary>
    /// The Graphics collection shares one GraphicsFixture game and runs its tests one at a time.
    /// </summary>
    [Collection("Graphics")]
    public class FrameworkGuiTests
    {
        readonly GraphicsFixture fixture;

        public FrameworkGuiTests(GraphicsFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void SliderFollowsTheMouseOnlyWhileItsOwnPressLasts()
        {
            var gui = fixture.Game.GUI;
            var empty = fixture.Game.Content.LoadTexture("widgets/sliderempty");
            var full = fixture.Game.Content.LoadTexture("widgets/sliderfull");
            var first = new Slider(gui.DefaultFont, empty, full, 100, 100, 150, 0, 10, 5);
            var second = new Slider(gui.DefaultFont, empty, full, 100, 200, 150, 0, 10, 5);
            gui.Add(first);
            gui.Add(second);
            try
            {
                // The clock only moves forward, by 20 ms per frame, so the GUI sees each frame as
                // a later update.
                var time = TimeSpan.FromHours(3);
                void Frame(int x, Slider over, ButtonState left)
                {
                    time += TimeSpan.FromMilliseconds(20);
                    var up = ButtonState.Released;
                    // The mouse is placed at the given slider's X plus the offset, halfway down
                    // its height; only the left button varies.
                    gui.Update(time, new MouseState(over.X + x, over.Y + over.Height / 2, 0, left, up, up, up, up));
                }

                // Pressed and released at 3/5 of the first bar; then the mouse lands on the second bar with its press
                Frame(90, first, ButtonState.Released);
                Frame(90, first, ButtonState.Pressed);
                Frame(90, first, ButtonState.Released);
                Frame(30, second, ButtonState.Pressed);
                Frame(30, second, ButtonState.Pressed);
                Frame(30, second, ButtonState.Released);

                // The offset as a share of the 150-wide bar, scaled to 0–10: 90/150 gives 6 for
                // the first slider, and 30/150 gives 2 for the second.
                Assert.Equal(6, first.Value, 6);
                Assert.Equal(2, second.Value, 6);
            }
            finally
            {
                // The sliders are removed from the shared GUI so that later tests using the same
                // game do not see them.
                gui.Remove(first);
                gui.Remove(second);
            }
        }
    }
}
