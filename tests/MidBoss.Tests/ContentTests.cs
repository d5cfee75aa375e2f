namespace MidBoss.Tests
{
    using System.Linq;
    using Galsavel.Framework.Networking;
    using Galsavel.Framework.Xna;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using MidBoss.Audio;
    using Xunit;

    /// <summary>
    /// Every asset the title screen loads (Manager.Initialize, the options menu, the cursors, the death
    /// card renderer, the title screen and its windows) is read again from its placeholder in Content/, through a
    /// fresh ContentManagerEx (so nothing comes from the game's cache) and the game's Resources.
    /// </summary>
    [Collection("Graphics")]
    public class ContentTests
    {
        static readonly string[] Textures =
        {
            "fonts/specialglyphs", "textures/palette", "textures/plasma", "textures/plasmaramp", "textures/black_clouds",
            "widgets/scrollbutton", "widgets/checkon", "widgets/checkoff", "widgets/sliderempty", "widgets/sliderfull",
            "widgets/social", "widgets/nameplate", "misc/head", "misc/logo", "misc/title",
            "textures/card_base", "textures/card_border_color", "textures/card_border_overlay", "textures/card_border_top",
            "cursors/cursor_default", "cursors/cursor_salvage", "cursors/cursor_favorite", "cursors/cursor_id",
            "cursors/cursor_bless", "cursors/cursor_move_a", "cursors/cursor_move_b", "cursors/cursor_fasttravel_a",
            "cursors/cursor_fasttravel_b",
        };

        static readonly string[] Effects = { "shaders/retro", "shaders/sketch", "shaders/gamma", "shaders/plasma", "shaders/tbscale2x" };

        static readonly string[] SpriteFonts = { "FPSfont", "screenshotfont" };

        static readonly string[] Sounds = { "sounds/ui_drag", "sounds/ui_drop", "sounds/ui_click" };

        /// <summary>Texture fonts by file, the default font in each of the forms the options choose.</summary>
        static readonly (string File, bool Pixel)[] Fonts =
        {
            ("pixelvera", true), ("pixelvera high contrast", true), ("Bitstream Vera Sans", false), ("Bitstream High Contrast", false),
            ("menufont", false), ("bindfont", false), ("fixedsys", false), ("midbossclassic", false), ("nameplatefont", false),
        };

        readonly GraphicsFixture fixture;

        public ContentTests(GraphicsFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void EveryTitleScreenAssetLoadsFromItsPlaceholder()
        {
            var content = new ContentManagerEx(fixture.Game.Content);
            Resources.SetContentManager(content);
            try
            {
                foreach (string name in Textures)
                    Assert.True(content.LoadTexture(name).Width > 0, name);
                foreach (string name in Effects)
                    Assert.NotEmpty(content.LoadEffect(name).Techniques);
                foreach (string name in SpriteFonts)
                    Assert.True(content.Load<SpriteFont>(name).MeasureString("v1.3.0").X > 0, name);
                foreach (string name in Sounds)
                    Assert.True(content.LoadSound(name).Duration > System.TimeSpan.Zero, name);

                foreach (var (file, pixel) in Fonts)
                {
                    // A name of its own, so Resources loads the files again instead of handing back the game's font
                    var font = Resources.LoadFont("ContentTests " + file, file, isPixelFont: pixel);
                    Assert.True(font.CalcWidth("MidBoss", font.DefaultSize) > 0, file);
                    var texture = font.GetFont().Texture;
                    var pixels = new Color[texture.Width * texture.Height];
                    texture.GetData(pixels);
                    Assert.True(pixels.Any(p => p.A > 0), file + ": its glyphs are blank");
                }

                // The music engine opens all sixteen tracks at once (a missing or broken one throws)
                Assert.NotNull(new MusicEngine());
                Assert.True(Engine.Version > VersionInfo.Zero, "version.txt");
            }
            finally
            {
                Resources.SetContentManager(fixture.Game.Content);
                content.Unload();
            }
        }
    }
}
