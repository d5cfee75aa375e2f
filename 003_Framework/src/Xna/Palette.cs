/*
 * Maps colors to and from one-byte palette indices laid out as an HSL grid, followed by a run of
 * greys at the top of the byte range. An index below greyStart encodes hue + saturation*hueLevels
 * + brightness*colorsPerBrightness; the last greyLevels indices hold evenly spaced greys.
 * GetPaletteColor packs the indices of three source colors into the R, G and B channels of one
 * color, and ReversePaletteColors unpacks them.
 */
namespace Galsavel.Framework.Xna
{
    using Microsoft.Xna.Framework.Graphics;
    using Xna = Microsoft.Xna.Framework;

    public class Palette
    {
        private Texture2D texture;
        private int hueLevels;
        private int saturationLevels;
        private int brightnessLevels;
        private int greyLevels;

        private int colorsPerBrightness;
        private int greyStart;
        private float hueStep;
        private float satStep;
        private float brightStep;
        private float greyStep;

        private Xna::Color? _defaultColor;

        public Palette(Texture2D paletteTexture, int numHues, int numSaturations, int numBrightnesses, int numGreys)
        {
            this.texture = paletteTexture;
            this.hueLevels = numHues;
            this.saturationLevels = numSaturations;
            this.brightnessLevels = numBrightnesses;
            this.greyLevels = numGreys;

            this.colorsPerBrightness = this.hueLevels * this.saturationLevels;
            this.hueStep = 1.0f / this.hueLevels;
            this.satStep = 1.0f / this.saturationLevels;
            this.brightStep = 1.0f / this.brightnessLevels;
            this.greyStep = 1.0f / this.greyLevels;
            // Greys fill the top of the 0-255 range; for example, 16 greys start at 240. Colored
            // indices stay clear of them only while hueLevels*saturationLevels*brightnessLevels is
            // at most greyStart.
            this.greyStart = 256 - this.greyLevels;
        }

        public Xna::Color GetPaletteColor(Xna::Color redColor, Xna::Color greenColor, Xna::Color blueColor, float alpha = 1f)
        {
            // Alpha is scaled to 0-255 and cast; for example, 0.5 becomes 127.
            return new Xna::Color(this.ColorToIndex(redColor), this.ColorToIndex(greenColor), this.ColorToIndex(blueColor), (byte)(alpha * 255));
        }

        public void ReversePaletteColors(Xna::Color palettized, out Xna::Color redColor, out Xna::Color greenColor, out Xna::Color blueColor)
        {
            redColor = this.IndexToColor(palettized.R);
            greenColor = this.IndexToColor(palettized.G);
            blueColor = this.IndexToColor(palettized.B);
        }

        public Xna::Color IndexToColor(int index)
        {
            // Only the grey test uses this byte-wrapped value; the band arithmetic below uses
            // index as given.
            byte colorValue = (byte)index;

            if (colorValue >= this.greyStart)
            {
                // For example, with greyStart 240 and 16 greys, index 244 gives grey 4/16 = 0.25.
                float grey = (colorValue - this.greyStart) * this.greyStep;
                return new Xna::Color(grey, grey, grey);
            }

            // Worked example with 12 hues and 4 saturations (48 per band): index 110 gives
            // brightness 2 and remainder 14, then saturation 1 and hue 2.
            int brightnessLevel = index / this.colorsPerBrightness;
            index = index % this.colorsPerBrightness;

            int saturationLevel = index / this.hueLevels;
            index = index % this.hueLevels;

            int hueLevel = index;

            return ColorHelper.HSLToColor(new Xna::Vector3(hueLevel * this.hueStep, saturationLevel * this.satStep, brightnessLevel * this.brightStep));
        }

        public byte ColorToIndex(Xna::Color color)
        {
            Xna::Vector4 hsl = ColorHelper.ColorToHSL(color);
            float hue = hsl.X;
            float sat = hsl.Y;
            float bright = hsl.Z;

            int satLevel;
            int briLevel;
            int hueLevel;

            // Low-saturation colors go to the grey run only at mid brightness. Values within half
            // a brightness step of black or white stay in the colored grid at saturation level 0.
            if (sat < this.satStep / 3 && bright > this.brightStep / 2 && bright < 1f - (this.brightStep / 2))
            {
                satLevel = -1;
            }
            else
            {
                // Levels are truncated, and a value of exactly 1 would land one past the last
                // level, hence the clamps.
                satLevel = (int)(sat / this.satStep);

                if (satLevel >= this.saturationLevels)
                {
                    satLevel = this.saturationLevels - 1;
                }
            }

            if (satLevel > -1)
            {
                briLevel = (int)(bright / this.brightStep);
                
                if (briLevel >= this.brightnessLevels)
                {
                    briLevel = this.brightnessLevels - 1;
                }

                hueLevel = (int)(hue / this.hueStep);

                if (hueLevel >= this.hueLevels)
                {
                    hueLevel = this.hueLevels - 1;
                }

                return (byte)(hueLevel + (satLevel * this.hueLevels) + (briLevel * this.colorsPerBrightness));
            }

            // The grey level is measured in grey steps; for example, with 16 greys, brightness 0.5
            // gives level 8 and index greyStart + 8.
            briLevel = (int)(bright / this.greyStep);

            if (briLevel >= this.greyLevels)
            {
                briLevel = this.greyLevels - 1;
            }

            return (byte)(this.greyStart + briLevel);
        }

        #region Accessors

        public Texture2D Texture
        {
            get { return this.texture; }
        }

        public Xna::Color DefaultColor
        {
            get
            {
                if (this._defaultColor.HasValue)
                {
                    return this._defaultColor.Value;
                }

                // Packs the indices of pure red, green and blue; computed once, then cached.
                this._defaultColor = this.GetPaletteColor(new Xna::Color(255, 0, 0), new Xna::Color(0, 255, 0), new Xna::Color(0, 0, 255));

                return this._defaultColor.Value;
            }
        }

        #endregion Accessors
    }
}
