/*
 * Tests that run on the shared graphics device from GraphicsFixture. One test saves a death card's
 * data into a PNG and reads it back. Others check that an egg particle flies in an arc onto its
 * target and that a candlestick spray starts at its entity. The last two render a frame with an
 * empty shop slot and check that the game-length prompt centers itself and its children. MakeCard
 * builds the texture that several tests share. Tests in the "Graphics" collection run one at a
 * time on the same fixture, so a widget a test adds to the GUI is removed again in a finally
 * block.
 */
namespace MidBoss.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using Galsavel.Framework.Xna;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using MidBoss.GameModes;
    using MidBoss.Graphics;
    using MidBoss.Graphics.DeathCard;
    using MidBoss.GUI;
    using Xunit;

    /// <summary>
    /// Death cards, emitters and windows, over the game's device (no screen is looked at).
    /// </summary>
    [Collection("Graphics")]
    public class GraphicsGuiTests
    {
        /// <summary>
        /// Supplied by xUnit for the collection; its Game gives the device, content, GUI and the
        /// user path the card is written to.
        /// </summary>
        readonly GraphicsFixture fixture;

        public GraphicsGuiTests(GraphicsFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>A card of varied pixels; one in ten is see-through and keeps a color of its own.</summary>
        SourceTexture MakeCard(out Color[] pixels)
        {
            // 48 × 64 gives 3072 pixels.
            const int width = 48, height = 64;
            pixels = new Color[width * height];
            for (int i = 0; i < pixels.Length; i++)
            {
                // Channels step by 7, 13 and 29 modulo 256 so neighbouring pixels differ; alpha is
                // 0 when i is a multiple of ten. For example, i = 10 gives (70, 130, 34, 0).
                pixels[i] = new Color(i * 7 % 256, i * 13 % 256, i * 29 % 256, i % 10 == 0 ? 0 : 255);
            }
            // No mipmaps and Color format, so SetData with width × height Color values fills the
            // single level exactly.
            var texture = new Texture2D(fixture.Game.GraphicsDevice, width, height, false, SurfaceFormat.Color);
            texture.SetData(pixels);
            return new SourceTexture(texture);
        }

        [Fact]
        public void DeathCardCarriesItsDataThroughThePngFile()
        {
            var card = MakeCard(out var original);
            // 300 bytes of i × 31 cut to a byte; for example, i = 9 gives 279, stored as 23.
            var data = Enumerable.Range(0, 300).Select(i => (byte)(i * 31)).ToArray();
            string path = Path.Combine(fixture.UserPath, "card.png");

            // Hides the bytes in the card's pixels and writes the PNG; reading the loaded texture
            // must give back the same bytes.
            Card.EncodeAndSave(card, path, data);
            var loaded = Card.LoadCardTexture(path);

            Assert.Equal(data, Card.ReadEncodedData(loaded));
            var pixels = new Color[original.Length];
            // Reads the whole first level back so each pixel can be compared with the one it was
            // made from.
            loaded.GetData<Color>(null, pixels, 0, pixels.Length);
            for (int i = 0; i < pixels.Length; i++)
            {
                // Only the two low bits of each color carry data; see-through pixels are left as they are.
                Assert.Equal(original[i].A, pixels[i].A);
                // The mask keeps the top byte (alpha) whole and clears the two low bits of the
                // other three bytes, so only those bits may differ. For example, a byte 0xFF and
                // 0xFC compare equal.
                Assert.Equal(original[i].PackedValue & 0xFFFCFCFC, pixels[i].PackedValue & 0xFFFCFCFC);
                // A fully transparent pixel must come back identical, low bits included.
                if (original[i].A == 0)
                {
                    Assert.Equal(original[i], pixels[i]);
                }
            }
        }

        [Fact]
        public void ImageWithoutDataIsNoDeathCard()
        {
            var card = MakeCard(out _);
            // A texture that was never encoded must make ReadEncodedData throw rather than return
            // bytes.
            Assert.Throws<InvalidDataException>(() => Card.ReadEncodedData(card));
        }

        [Fact]
        public void EggLandsOnItsTarget()
        {
            // The emitter needs a texture under this name; adds one only when the resources lack
            // it, so repeated runs add it once.
            if (!Resources.ContainsTexture("particle_egg"))
            {
                Resources.AddTexture("particle_egg", MakeCard(out _));
            }
            var from = new Vector3D(1, 0.5, 1);
            var to = new Vector3D(4.5, 0, 5.5);
            var egg = new EggEmitter(from, to);
            var particle = egg.EmitParticle();
            // Each update advances one sixtieth of a second.
            var step = TimeSpan.FromSeconds(1 / 60.0);
            var flown = TimeSpan.Zero;
            double highest = 0;

            while (!egg.Done)
            {
                // Caps the loop at the egg's duration plus one second, so a particle that never
                // finishes fails the test instead of hanging it.
                Assert.True(flown < egg.EggDuration + TimeSpan.FromSeconds(1), "the egg never lands");
                egg.Update(step);
                flown += step;
                // Records the peak height. The start is at y 0.5 and the target at y 0, so any
                // peak above 0.5 shows an upward arc.
                highest = Math.Max(highest, particle.Position.Y);
            }

            Assert.True(flown >= egg.EggDuration);
            // Each coordinate is compared to four decimal places.
            Assert.Equal(to.X, particle.Position.X, 4);
            Assert.Equal(to.Y, particle.Position.Y, 4);
            Assert.Equal(to.Z, particle.Position.Z, 4);
            Assert.True(highest > from.Y, "the egg is thrown in an arc");
            Assert.Equal(0, egg.Count);
        }

        [Fact]
        public void CandlestickSprayMadeForAnEntityStartsAtItAndIsAttachedToIt()
        {
            // Loads the graphics resources so the copper candlestick textures can be fetched by
            // name.
            MainGame.InitializeGraphics(fixture.Game.GraphicsDevice, fixture.Game.Content);
            var candlestick = new MidBoss.Entities.CopperTallCandlestick();
            candlestick.SetPosition(new Point(3, 4));
            var spray = new CandlestickSprayEmitter(candlestick, Resources.GetTexture("particle_candlestick_copper_top"), Resources.GetTexture("particle_candlestick_copper_bottom"));

            // The spray starts at the entity's world position as Renderer computes it, and Tag
            // holds the entity itself.
            Assert.Equal(Renderer.EntityToWorld(candlestick), spray.Position);
            Assert.Same(candlestick, spray.Tag);
            Assert.Equal(2, spray.Count);
        }

        [Fact]
        public void EmptyShopSlotLeavesTheBatchToTheWidgetsDrawnAfterIt()
        {
            var slot = new ShopItem(Engine.GUI.DefaultFont, 0, 0, 200, 10);
            Engine.GUI.Add(slot);
            try
            {
                // The test asserts nothing; it fails only if drawing the frame throws.
                fixture.Game.RunOneFrame();
            }
            finally
            {
                // Removed in finally so later tests in the collection see the GUI without the
                // slot.
                Engine.GUI.Remove(slot);
            }
        }

        [Fact]
        public void GameLengthPromptFitsItsButtonsAndCentersThem()
        {
            var prompt = new GameLengthPrompt();

            // A first child followed by four more that the test treats as buttons.
            Assert.Equal(5, prompt.Children.Count);
            foreach (var child in prompt.Children)
            {
                Assert.InRange(child.X, 0, prompt.ClientWidth - child.Width);
                Assert.InRange(child.Y, 0, prompt.ClientHeight - child.Height);
                // Centering uses integer division: a client width of 201 and a child width of 100
                // give X = 50.
                Assert.Equal((prompt.ClientWidth - child.Width) / 2, child.X);
            }
            var buttons = prompt.Children.Skip(1).ToList();
            // All children after the first must share one width.
            Assert.Single(buttons.Select(b => b.Width).Distinct());
            var viewport = Engine.GUI.Viewport;
            // The prompt itself is centered in the GUI viewport, rounded down the same way.
            Assert.Equal((viewport.Width - prompt.Width) / 2, prompt.X);
            Assert.Equal((viewport.Height - prompt.Height) / 2, prompt.Y);
        }
    }
}
