/*
 * Tests that the framework behaves as the game uses it: key bindings under named input events, and
 * a blob tileset looked up by mask. The input test feeds the handler one whole keyboard state per
 * call and compares what each binding's callback records. The tileset test uses a subclass that
 * assigns a single mask in its constructor and returns plain strings instead of loading images.
 */
using System;
using System.Collections.Generic;
using Blobator.Tileset;
using Galsavel.Framework.Xna.Input;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace MidBoss.Tests
{
    /// <summary>
    /// The framework as the game calls it: key bindings in the game's event names, and tilesets read by mask.
    /// </summary>
    public class FrameworkSeamTests
    {
        [Fact]
        public void BoundKeysMoveOnPressCommitOnReleaseAndFireEveryFrameWhileHeld()
        {
            var input = new InputHandler(TimeSpan.FromMilliseconds(300));
            var fired = new List<string>();
            var up = new[] { new ButtonOrKey(Keys.W), new ButtonOrKey(Keys.NumPad8) };
            // Both bindings share one key array, so W or NumPad8 triggers them, and the argument
            // Keys.Up is handed to each callback as arg, printed as "Up".
            input.Bind(up, 0, InputEvents.Down, (t, combi, info, arg) => fired.Add("move " + arg), argument: Keys.Up);
            input.Bind(up, 0, InputEvents.Delayed, (t, combi, info, arg) => fired.Add("commit " + arg), argument: Keys.Up);
            input.Bind(new[] { new ButtonOrKey(Keys.LeftShift) }, 0, InputEvents.Pressed, (t, combi, info, arg) => fired.Add("held"));

            void Frame(params Keys[] keys)
            {
                // Each call passes zero elapsed time, cursor 1 and the full set of keys down; the
                // handler finds presses and releases by comparing consecutive calls, so the order
                // of Frame calls is the input.
                input.Keyboard.HandleEvents(TimeSpan.Zero, 1, true, new KeyboardState(keys));
            }

            Frame(Keys.W);
            Frame(Keys.W);
            Frame();
            // Trace: W goes down on the first frame and gives "move", staying down on the second
            // adds nothing, and its release on the third gives "commit".
            Assert.Equal(new[] { "move Up", "commit Up" }, fired);

            fired.Clear();
            Frame(Keys.LeftShift);
            Frame(Keys.LeftShift);
            Frame(Keys.LeftShift);
            Frame();
            // Three frames with Shift down and then one with it up are expected to give two "held"
            // entries, not three.
            Assert.Equal(new[] { "held", "held" }, fired);
        }

        private class PartTileset : BlobTileset<object, string>
        {
            public PartTileset()
            {
                // Only mask 5 is ever assigned, which leaves mask 6 empty for the test below.
                this[5] = "five";
            }

            /// <summary>
            /// The "image" is the path itself and a region is just its "x,y" text, so no file or
            /// graphics device is needed.
            /// </summary>
            protected override object LoadImage(string path)
            {
                return path;
            }

            protected override string LoadRegion(object image, int x, int y, int width, int height)
            {
                return x + "," + y;
            }
        }

        [Fact]
        public void TilesetGivesNoRegionForAMaskItLacks()
        {
            var tileset = new PartTileset();
            Assert.Equal("five", tileset[5]);
            // A mask that was never assigned reads back as null instead of throwing.
            Assert.Null(tileset[6]);
        }
    }
}
