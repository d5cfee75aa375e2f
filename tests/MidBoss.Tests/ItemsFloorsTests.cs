/*
 * Drives a real game that the fixture starts with its intro skipped. The tests read fields such as
 * player and level, and call FloorDown, by name through the NonPublic helpers. One test walks down
 * floor by floor to the boss and checks each level's seed, stairs and player placement. The others
 * feed made-up mouse states straight into Engine.GUI.Update: to click through the altar's and the
 * identification scroll's item drop-downs, and to drag a potion onto a quickbar shortcut.
 * clickTime is static and only grows, so each input carries a later time than the one before,
 * across tests too.
 */
namespace MidBoss.Tests
{
    using System;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;
    using MidBoss.Convo;
    using MidBoss.Entities;
    using MidBoss.Environments;
    using MidBoss.Environments.Gods;
    using MidBoss.GameModes;
    using MidBoss.GUI;
    using MidBoss.Items;
    using MidBoss.Items.Potions;
    using MidBoss.PC;
    using Xunit;
    using static MidBoss.Tests.NonPublic;

    /// <summary>
    /// Items and floors in a running game (the MainGame the title screen starts, on the shared device): the
    /// floors down to the boss, and the item drop-down the altar and the identification scroll pick from.
    /// </summary>
    [Collection("Graphics")]
    public class ItemsFloorsTests : IDisposable
    {
        readonly GraphicsFixture fixture;

        public ItemsFloorsTests(GraphicsFixture fixture)
        {
            this.fixture = fixture;
        }

        public void Dispose()
        {
            // Undoes the immortality the floor test turns on; the fresh title screen then drops
            // the game the test started.
            Engine.Immortality = false;
            fixture.Game.SwitchMode(new Titlescreen(fixture.Game));
            fixture.Game.RunOneFrame();
        }

        void Frames(int n)
        {
            for (int i = 0; i < n; i++)
                fixture.Game.RunOneFrame();
        }

        /// <summary>A left click on a point of the GUI, as the GUI reads the mouse: pressed, then released.</summary>
        static void ClickAt(Point at)
        {
            var up = ButtonState.Released;
            // Five states 20 ms apart, released twice, pressed once, released twice, so the GUI
            // sees a press and then a release at the same point.
            foreach (var left in new[] { up, up, ButtonState.Pressed, up, up })
            {
                // Moving the shared clock forward keeps every update later than the last, even
                // across calls and tests.
                clickTime += TimeSpan.FromMilliseconds(20);
                Engine.GUI.Update(clickTime, new MouseState(at.X, at.Y, 0, left, up, up, up, up));
            }
        }

        /// <summary>
        /// Starts at one hour and only grows for the whole run.
        /// </summary>
        static TimeSpan clickTime = TimeSpan.FromHours(1);

        [Fact]
        public void EveryFloorDownToTheBossGenerates_FromTheSettingsSeedWithTheLatestGenerator()
        {
            var settings = GameSettings.CreateSettings(GameStyle.Hardcore | GameStyle.Quick);
            settings.Seed = 4242;
            var game = fixture.StartGameIntroSkipped(settings);

            // The game takes the seed from the settings and uses the newest generator version.
            Assert.Equal(4242, Engine.Seed);
            Assert.Equal(Engine.LatestGeneratorVersion, Engine.GeneratorVersion);
            // Immortal so nothing met on the way down ends the run.
            Engine.Immortality = true;
            var player = (Player)Get(game, "player");
            for (int floor = 1; floor <= 14; floor++)
            {
                // FloorDown is called directly, and one frame runs before the level field is read.
                Call(game, "FloorDown");
                Frames(1);
                var level = (Level)Get(game, "level");
                Assert.Equal(floor, player.Floor);
                Assert.Equal(floor, level.Floor);
                // Each floor's seed comes from the game seed and floor + 1; for example, floor 1
                // expects GetSeed(4242, 2).
                Assert.Equal(SeedGenerator.GetSeed(4242, floor + 1), level.Seed);
                Assert.NotNull(level.StairsUp);
                // Floors 1 to 13 must have stairs down, and floor 14, the last, must have none.
                Assert.Equal(floor < 14, level.StairsDown != null);
                Assert.Same(level, player.Mobile.World);
                // The player arrives on or beside the up stairs; 1.5 tiles covers all eight
                // neighbours, since a diagonal is about 1.414.
                Assert.InRange(Vector2.Distance(player.Mobile.Position.ToVector2(), level.StairsUp.Position.ToVector2()), 0, 1.5f);
                // Floor 12 must be a LichLevel and floor 14 a BossFloor.
                if (floor == 12)
                    Assert.IsType<LichLevel>(level);
                if (floor == 14)
                    Assert.IsType<BossFloor>(level);
            }
        }

        [Fact]
        public void AltarAndIdentificationScroll_TakeTheItemClickedInTheirDropDown()
        {
            var game = fixture.StartGameIntroSkipped(GameSettings.CreateSettings(GameStyle.Hardcore | GameStyle.Quick));
            var player = (Player)Get(game, "player");
            var level = (Level)Get(game, "level");
            var p = player.Mobile.Position;
            // Scans the 3×3 block around the player row by row from the top left for the first
            // walkable tile, other than the player's, that has no blockers. First throws if there
            // is none.
            var spot = Enumerable.Range(-1, 3).SelectMany(dy => Enumerable.Range(-1, 3).Select(dx => new Point(p.X + dx, p.Y + dy)))
                .First(q => q != p && level[q.X, q.Y].IsWalkable && !level.HasBlockers(q.X, q.Y, 1, 1, true, false, false));
            var altar = (Altar)Spawner.SpawnEntity("Altar", level, spot.X, spot.Y);
            // The god is picked from a Random seeded with 1, so every run gets the same one.
            altar.God = God.Random(new Random(1));
            // Spawned without a level, as an item to put in the inventory.
            var offering = (IItem)Spawner.SpawnEntity("Health Potion", null, null);
            player.Inventory.Add(offering);

            // Walking into the altar: the offering window, its slot opening the drop-down of the player's items. The
            // clicks reach the GUI alone, no frame between them (the display's own pointer would hover in between).
            altar.Interact();
            var menu = Engine.GUI.Widgets.OfType<AltarMenu>().Single();
            // Three clicks in order: the slot opens the drop-down, the potion is picked in it,
            // then Offer is pressed.
            ClickAt(menu.Children.OfType<SacrificeItemSlot>().Single().GetScreenArea().Center);
            ClickAt(menu.ItemSelect.Children.OfType<ItemSlot>().Single(s => s.Item == offering).GetScreenArea().Center);
            ClickAt(menu.Children.OfType<Galsavel.Framework.Xna.GUI.Widgets.ButtonWidget>().Single(b => b.Text == "Offer").GetScreenArea().Center);

            Assert.True(altar.Used);
            // After the offering the altar counts as used and the potion has left the inventory.
            Assert.DoesNotContain(offering, player.Inventory);

            // Read with the items window closed, the scroll asks for the item in a drop-down too.
            for (int i = 0; i < 100 && Conversation.IsActive; i++)
            {
                // Advances any conversation still running, capped at 100 steps so one that never
                // ends cannot loop the test forever.
                Conversation.Next();
                Frames(1);
            }
            var potion = (BasePotion)Spawner.SpawnEntity("Speed Potion", null, null);
            player.Inventory.Add(potion);
            // The speed potion starts unidentified, so the scroll has something to reveal.
            Assert.False(Engine.KnownPotions[potion.PotionType]);
            // The use callback stores its second argument here; the test expects true once the
            // pick is made.
            var spent = false;
            ((IItem)Spawner.SpawnEntity("Identification Scroll", null, null)).OnUse(player.Mobile, (item, s, turn) => spent = s);
            var dropDown = Engine.GUI.Widgets.OfType<ItemDropDown>().Single();
            // One click on the potion's slot in the scroll's drop-down must identify its type.
            ClickAt(dropDown.Children.OfType<ItemSlot>().Single(s => s.Item == potion).GetScreenArea().Center);

            Assert.True(Engine.KnownPotions[potion.PotionType]);
            Assert.True(spent);
        }
    
        [Fact]
        public void AnItemDraggedFromTheInventoryOntoTheQuickbar_BecomesItsShortcut()
        {
            var game = fixture.StartGameIntroSkipped(GameSettings.CreateSettings(GameStyle.Hardcore | GameStyle.Quick));
            var player = (Player)Get(game, "player");
            var potion = (IItem)Spawner.SpawnEntity("Health Potion", null, null);
            player.Inventory.Add(potion);
            game.OpenEquip(true);
            // Two frames run after opening the equip window before it is looked up.
            Frames(2);
            var window = Engine.GUI.Widgets.OfType<EquipWindow>().Single();
            var from = window.Children.OfType<ItemSlot>().Single(s => s.Item == potion).GetScreenArea().Center;
            // The quickbar is read from the window's itemQuickbar field; its first shortcut is
            // where the potion is dropped.
            var shortcut = ((ItemQuickbar)Get(window, "itemQuickbar")).Children.OfType<ItemShortcut>().First();
            var to = shortcut.GetScreenArea().Center;

            // Pressed on the potion's slot, moved onto the first shortcut, released there.
            var up = ButtonState.Released;
            var down = ButtonState.Pressed;
            // Released, pressed on the slot, moved 20 px up while held, moved onto the shortcut
            // and held for two updates, then released twice.
            foreach (var (at, left) in new[] { (from, up), (from, down), (new Point(from.X, from.Y - 20), down), (to, down), (to, down), (to, up), (to, up) })
            {
                clickTime += TimeSpan.FromMilliseconds(20);
                Engine.GUI.Update(clickTime, new MouseState(at.X, at.Y, 0, left, up, up, up, up));
            }

            // The shortcut must now hold that same potion instance.
            Assert.Same(potion, shortcut.Item);
        }
    }
}
