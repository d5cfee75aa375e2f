// Stand-in for tiny_jpeg (the public-domain tiny_jpeg.h, built by the game's maker as the native "tiny_jpeg"
// library; it is packaged nowhere), whose tje_encode_to_file GameMode.SaveTexture calls to write a JPEG
// screenshot. The pixels go through System.Drawing (GDI+, Debian's libgdiplus) and the framework's
// ImageHelper.SaveAsJpeg.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Galsavel.Framework.Imaging;

public static class TinyJpeg
{
    /// <summary>
    /// The JPEG quality of tiny_jpeg's default, its highest of three.
    /// </summary>
    private const int Quality = 95;

    /// <summary>
    /// Writes an image of width x height pixels, each num_components bytes (R, G, B and, with four, A, which is
    /// dropped), rows one after another, to a JPEG file. Returns 1 when written, 0 for another component count.
    /// </summary>
    public static int tje_encode_to_file(string dest_path, int width, int height, int num_components, IntPtr src_data)
    {
        if (num_components != 3 && num_components != 4)
            return 0;
        byte[] source = new byte[width * height * num_components];
        Marshal.Copy(src_data, source, 0, source.Length);
        using (var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
        {
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            byte[] row = new byte[width * 3];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int i = (y * width + x) * num_components;
                    // GDI+ keeps its 24-bit pixels as B, G, R
                    row[x * 3] = source[i + 2];
                    row[x * 3 + 1] = source[i + 1];
                    row[x * 3 + 2] = source[i];
                }
                Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, row.Length);
            }
            bitmap.UnlockBits(data);
            ImageHelper.SaveAsJpeg(bitmap, dest_path, Quality);
        }
        return 1;
    }
}
