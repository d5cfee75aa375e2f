/*
 * Writes a sequence of frames out as an animated GIF. Frames and options are set through the
 * constructors and properties, then Save writes the header, the logical screen descriptor, an
 * optional global color table, an optional looping application extension, each frame and the
 * trailer, in that order. A global table is written only once SetGlobalColorTable has supplied
 * one, and whether it was written decides what each frame is told about carrying its own table.
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Imaging;
using System.IO;
using System.Drawing;

namespace Galsavel.Framework.Imaging
{
    /// <summary>
    /// Class for encoding and decoding animated gifs
    /// </summary>
    public class AnimatedGif
    {
        public List<AnimatedGifFrame> Frames
        {
            get { return frames; }
            set { frames = value; }
        }

        public bool GlobalColorTable
        {
            get { return globalColorTable; }
            set { globalColorTable = value; }
        }
        
        public bool Repeat
        {
            get { return repeat; }
            set { repeat = value; }
        }
        
        public bool Transparency
        {
            get { return transparency; }
            set { transparency = value; }
        }
        
        public byte TransparentColor
        {
            get { return transparentColor; }
            set { transparentColor = value; }
        }
        
        public GifDisposalMethod DisposalMethod
        {
            get { return disposalMethod; }
            set { disposalMethod = value; }
        }
        
        bool globalColorTable;
        List<AnimatedGifFrame> frames;
        /// <summary>
        /// Set only by SetGlobalColorTable; while it is null, setting the GlobalColorTable flag
        /// alone writes no table.
        /// </summary>
        GifColorTable colorTable;
        byte transparentColor;
        bool transparency;
        /// <summary>
        /// Defaults to true, so Save writes the looping application extension unless Repeat is
        /// cleared.
        /// </summary>
        bool repeat = true;
        GifDisposalMethod disposalMethod = GifDisposalMethod.DontCare;

        public AnimatedGif()
        {
            frames = new List<AnimatedGifFrame>();
        }

        public AnimatedGif(List<AnimatedGifFrame> frames)
        {
            // Keeps the caller's list itself rather than a copy, so later changes to that list
            // show up in Save.
            this.frames = frames;
        }

        public AnimatedGif(params AnimatedGifFrame[] frames)
        {
            // ToList copies the array, so later changes to the passed array do not reach Frames.
            this.frames = frames.ToList<AnimatedGifFrame>();
        }

        public void Save(string filename)
        {
            // FileMode.Create replaces any existing file of that name.
            using (FileStream stream = new FileStream(filename, FileMode.Create))
            {
                this.Save(stream);
            }
        }

        public void Save(Stream stream)
        {
            // Disposing the BinaryWriter also closes the passed stream, so the stream cannot be
            // used after Save returns.
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                GifHeader header = new GifHeader();

                GifLogicalScreenDescriptor descriptor = new GifLogicalScreenDescriptor();

                descriptor.HasGlobalColorTable = globalColorTable && colorTable != null;
                if (descriptor.HasGlobalColorTable)
                {
                    descriptor.GlobalColorTableSize = GifHelper.ColorTableSizeFromEntries(colorTable.Entries.Length);
                }
                else
                {
                    descriptor.GlobalColorTableSize = 0;
                }

                // Starting from a 1x1 rectangle at the origin keeps the canvas at least 1x1 and
                // anchored at (0,0); for a frame at (10,5) of size 20x30 the union is (0,0,30,35).
                Rectangle rect = new Rectangle(0, 0, 1, 1);

                foreach (AnimatedGifFrame frame in frames)
                {
                    Rectangle r = new Rectangle(frame.Location, frame.Size);
                    rect = Rectangle.Union(r, rect);
                }

                // The cast to ushort wraps widths or heights above 65535.
                descriptor.Width = (ushort)rect.Width;
                descriptor.Height = (ushort)rect.Height;

                GifApplicationExtension applicationExtension = null;

                if (repeat)
                {
                    applicationExtension = new GifApplicationExtension();
                }

                header.Write(writer);
                descriptor.Write(writer);
                // Uses the same test as HasGlobalColorTable above, so the table is written exactly
                // when the descriptor announces it.
                if (globalColorTable && colorTable != null)
                    colorTable.Write(writer);

                if (applicationExtension != null)
                {
                    applicationExtension.Write(writer);
                }
                foreach (AnimatedGifFrame frame in frames)
                {
                    // The third argument is true exactly when no global table was written, and the
                    // same disposal and transparency settings go to every frame.
                    frame.Write(writer, disposalMethod, !descriptor.HasGlobalColorTable, transparency, transparentColor);
                }

                // The byte 0x3B (';') is the GIF trailer that ends the data stream.
                writer.Write((byte)';');
            }
        }

        /// <summary>
        /// Sets the global color table of this gif based off of a color palette.
        /// </summary>
        /// <param name="palette">ColorPalette to use</param>
        public void SetGlobalColorTable(ColorPalette palette)
        {
            colorTable = new GifColorTable(palette);
            globalColorTable = true;
        }
    }
}
