/*
 * Wraps a palette shader and, whenever its parameters are applied, binds the palette's texture to
 * an extra sampler slot so the shader can look colors up in it. The content-based constructor
 * loads the named effect if one is given, otherwise "shaders/palette" if it exists, otherwise
 * "palette". The game and game-mode constructors only pass on their content managers.
 */
using Microsoft.Xna.Framework.Graphics;
using ContentManager = Microsoft.Xna.Framework.Content.ContentManager;

namespace Galsavel.Framework.Xna
{
    public class PaletteEffect : Effect2D
    {
        private Palette palette;
        /// <summary>
        /// Defaults to slot 1; slot 0 is the one SpriteBatch fills with the texture being drawn.
        /// </summary>
        private int paletteSamplerIndex = 1;

        public PaletteEffect(Palette palette, GameMode mode, string effectName = null)
            : this(palette, mode.Content, effectName)
        {
        }

        public PaletteEffect(Palette palette, Microsoft.Xna.Framework.Game game, string effectName = null)
            : this(palette, game.Content, effectName)
        {
        }

        public PaletteEffect(Palette palette, ContentManager content, string effectName = null)
            : this(palette, !effectName.IsNullOrEmpty() ? content.LoadEffect(effectName) : content.Exists<Effect>("shaders/palette") ? content.LoadEffect("shaders/palette") : content.LoadEffect("palette"))
        {
        }

        public PaletteEffect(Palette palette, Effect effect)
            : base(effect, true)
        {
            this.palette = palette;
            this.SetPaletteSampler = true;
        }

        protected override void SetParameters()
        {
            // The base parameters are applied first, and the palette texture is then bound on top
            // of them.
            base.SetParameters();

            // This sets the texture sampler register to the palette so that the shader can access it.
            base.GraphicsDevice.Textures[this.paletteSamplerIndex] = this.palette.Texture;
        }

        #region Accessors

        public Palette Palette
        {
            // A new palette is bound the next time SetParameters runs.
            get { return this.palette; }
            set { this.palette = value; }
        }

        public int PaletteSamplerIndex
        {
            get { return this.paletteSamplerIndex; }
            // Must match the sampler register the loaded shader reads the palette from.
            set { this.paletteSamplerIndex = value; }
        }

        public bool SetPaletteSampler { get; set; }

        #endregion Accessors
    }
}
