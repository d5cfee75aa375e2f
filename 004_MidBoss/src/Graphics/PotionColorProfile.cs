/*
 * Builds a fixed lookup from potion type to a single display color and exposes it through a key
 * check, an indexer and a replaceable map. Each color is produced once, at construction, by
 * passing three colors to Engine.Palette.GetPaletteColor. The sixteen types fall into four groups
 * of four, and each group shares the same first argument. Callers should test HasColor before
 * indexing, because the indexer reads the dictionary directly.
 */
using System.Collections.Generic;
using MidBoss.Items;
using Microsoft.Xna.Framework;

namespace MidBoss.Graphics
{
    public class PotionColorProfile
    {
        /// <summary>
        /// HasColor, the indexer and the Colors property all share this field; replacing it through
        /// Colors changes what the other two see, because the reference is assigned, not copied.
        /// </summary>
        private Dictionary<PotionType, Color> colors;

        public PotionColorProfile()
        {
            // Entries are computed eagerly here, so GetPaletteColor runs sixteen times per new
            // profile rather than on each lookup.
            colors = new Dictionary<PotionType, Color>
            {
                { PotionType.Health, Engine.Palette.GetPaletteColor(new Color(192, 160, 128), new Color(0, 32, 64), new Color(255, 64, 64)) },
                { PotionType.Stamina, Engine.Palette.GetPaletteColor(new Color(192, 160, 128), new Color(0, 0, 78), new Color(255, 255, 50)) },
                { PotionType.Mana, Engine.Palette.GetPaletteColor(new Color(192, 160, 128), new Color(0, 0, 0), new Color(96, 96, 255)) },
                { PotionType.Cure, Engine.Palette.GetPaletteColor(new Color(192, 160, 128), new Color(0, 0, 32), new Color(96, 255, 96)) },

                { PotionType.Stealth, Engine.Palette.GetPaletteColor(new Color(223, 223, 223), new Color(0, 0, 0), new Color(64, 64, 64)) },
                { PotionType.Critical, Engine.Palette.GetPaletteColor(new Color(223, 223, 223), new Color(0, 0, 0), new Color(255, 160, 64)) },
                { PotionType.Accurate, Engine.Palette.GetPaletteColor(new Color(223, 223, 223), new Color(0, 0, 0), new Color(64, 215, 255)) },
                { PotionType.Speed, Engine.Palette.GetPaletteColor(new Color(223, 223, 223), new Color(0, 0, 0), new Color(255, 96, 255)) },

                { PotionType.Damage, Engine.Palette.GetPaletteColor(new Color(85, 64, 42), new Color(75, 192, 214), new Color(96, 0, 0)) },
                { PotionType.Fatigue, Engine.Palette.GetPaletteColor(new Color(85, 64, 42), new Color(75, 96, 214), new Color(96, 96, 0)) },
                { PotionType.Draining, Engine.Palette.GetPaletteColor(new Color(85, 64, 42), new Color(170, 192, 118), new Color(0, 0, 96)) },
                { PotionType.Poison, Engine.Palette.GetPaletteColor(new Color(85, 64, 42), new Color(170, 96, 214), new Color(0, 96, 0)) },

                { PotionType.Marking, Engine.Palette.GetPaletteColor(new Color(77, 77, 77), new Color(0, 0, 0), new Color(255, 255, 255)) },
                { PotionType.Clumsy, Engine.Palette.GetPaletteColor(new Color(77, 77, 77), new Color(84, 132, 148), new Color(96, 48, 0)) },
                { PotionType.Blinding, Engine.Palette.GetPaletteColor(new Color(77, 77, 77), new Color(148, 104, 84), new Color(0, 75, 96)) },
                { PotionType.Slow, Engine.Palette.GetPaletteColor(new Color(77, 77, 77), new Color(84, 180, 84), new Color(96, 0, 96)) }
            };
        }

        public bool HasColor(PotionType type)
        {
            return colors.ContainsKey(type);
        }

        /// <summary>
        /// Throws KeyNotFoundException for a type with no entry, as Dictionary does; HasColor is
        /// the check that does not throw.
        /// </summary>
        public Color this[PotionType type]
        {
            get {
                return colors[type]; 
            }
        }

        public Dictionary<PotionType, Color> Colors
        {
            get { return colors; }
            set { colors = value; }
        }
    }
}
