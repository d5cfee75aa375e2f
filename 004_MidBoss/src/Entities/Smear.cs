/*
 * A walkable, non-blocking floor tile whose texture name is built on first read from a variation
 * index and an optional quadrant, then cached. Changing the quadrant clears that cache. Variation
 * is always written to XML and the quadrant only when it is not None; loading restores both.
 */
using Galsavel.Framework;
using Galsavel.Framework.Xml;
using System.Xml.Linq;

namespace MidBoss.Entities
{
    [Spawnable("Smear")]
    public class Smear : TileEntity
    {
        public Smear(long? id = null) : base(id) { }

        public override bool IsFloor
        {
            get { return true; }
        }

        public override bool BlocksMovement
        {
            get { return false; }
        }

        private string graphicsResource;
        private int variation;
        private SmearQuadrant quadrant;

        public override string GraphicsResource
        {
            get
            {
                if (graphicsResource == null)
                {
                    // Variation is turned into a letter by offset from 'a', so 0 gives 'a' and 2
                    // gives 'c'.
                    var variationLetter = (char) ('a' + variation);

                    // For example, variation 1 with quadrant Left yields
                    // "texture_smear_lg_b_left", while None yields "texture_smear_sm_b".
                    if (quadrant == SmearQuadrant.None)
                        graphicsResource = "texture_smear_sm_" + variationLetter;
                    else
                        graphicsResource = "texture_smear_lg_" + variationLetter + "_" + quadrant.ToStringInvariant().ToLowerInvariant();

                    // A missing texture is cached as the sentinel "null" so the lookup isn't
                    // repeated, and the getter then returns a real null.
                    if (!Resources.ContainsTexture(graphicsResource))
                        graphicsResource = "null";
                }

                return graphicsResource != "null" ? graphicsResource : null;
            }
        }

        protected override void SaveToXml(XElement xml)
        {
            base.SaveToXml(xml);
            xml.Add(variation.ToXml("variation"));

            if (quadrant != SmearQuadrant.None)
                xml.Add(quadrant.ToXml("quadrant"));
        }

        protected override void LoadFromXml(XElement xml)
        {
            base.LoadFromXml(xml);
            variation = xml.ElementByName("variation").ToInt();
            // A missing quadrant element falls back to None, which matches SaveToXml omitting it
            // for None.
            quadrant = xml.ElementByName("quadrant").ToEnum(SmearQuadrant.None, true);
        }

        public SmearQuadrant Quadrant
        {
            get { return quadrant; }
            set
            {
                quadrant = value;
                // Clearing the cached name makes the next GraphicsResource read rebuild it for the
                // new quadrant.
                graphicsResource = null;
            }
        }

        public int Variation
        {
            get { return variation; }
            set { variation = value; }
        }

        public enum SmearQuadrant
        {
            None,
            Top,
            Left,
            Right,
            Bottom
        }
    }
}
