/*
 * Pairs a horizontal and a vertical alignment into one value, readable only through the two
 * getters, with five common pairings ready as static presets.
 */
namespace Galsavel.Framework.Xna.GUI
{
    public struct TextAlign
    {
        /// <summary>
        /// Each preset is built once, when the type is first used, from the same constructor that
        /// callers use.
        /// </summary>
        public static TextAlign TopLeft = new TextAlign(HorizontalAlign.Left, VerticalAlign.Top);
        public static TextAlign TopRight = new TextAlign(HorizontalAlign.Right, VerticalAlign.Top);
        public static TextAlign BottomLeft = new TextAlign(HorizontalAlign.Left, VerticalAlign.Bottom);
        public static TextAlign BottomRight = new TextAlign(HorizontalAlign.Right, VerticalAlign.Bottom);
        public static TextAlign Center = new TextAlign(HorizontalAlign.Center, VerticalAlign.Center);
 
        private HorizontalAlign horizontal;
        private VerticalAlign vertical;

        /// <summary>
        /// Both parts must be given; a default TextAlign holds the enums' zero values instead.
        /// </summary>
        public TextAlign(HorizontalAlign hAlign, VerticalAlign vAlign)
        {
            horizontal = hAlign;
            vertical = vAlign;
        }
        public HorizontalAlign Horizontal
        {
            get
            {
                return horizontal;
            }
        }

        public VerticalAlign Vertical
        {
            get
            {
                return vertical;
            }
        }
    }
}
