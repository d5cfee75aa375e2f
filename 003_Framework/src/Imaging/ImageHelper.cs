/*
 * Stateless helpers: testing whether a file starts with pngHeader's bytes, rounding a pixel
 * format's bits up to bytes, and saving bitmaps as JPEG at a chosen quality, PNG or GIF.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Security.Permissions;

namespace Galsavel.Framework.Imaging
{
    public static class ImageHelper
    {
        private static byte[] pngHeader = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
        public static bool HasPngHeader(string file)
        {
            // Any exception while opening or reading, such as a missing file, returns false.
            try
            {
                using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    for (int i = 0; i < pngHeader.Length; i++)
                    {
                        // ReadByte gives -1 at the end of the stream, so a file shorter than the
                        // header returns false.
                        if (fs.ReadByte() != pngHeader[i])
                            return false;
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;

        }

        public static int BytesPerPixel(PixelFormat format)
        {
            // Rounds bits up to whole bytes: 24 bits give (24+7)/8 = 3, and 1 bit gives 1.
            return (Image.GetPixelFormatSize(format) + 7) / 8;
        }

        public static void SaveAsJpeg(Bitmap bitmap, string fileName, int quality)
        {
            // First throws if no installed encoder has the JPEG format ID.
            ImageCodecInfo codec = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
            using (var parameters = new EncoderParameters(1))
            {
                parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)quality);
                bitmap.Save(fileName, codec, parameters);
            }
        }

        public static void SaveAsPng(Bitmap bitmap, string fileName)
        {
            bitmap.Save(fileName, ImageFormat.Png);
        }

        public static void SaveAsGif(Bitmap bitmap, string fileName)
        {
            bitmap.Save(fileName, ImageFormat.Gif);
        }
    }
}
