using System.IO;
using System.Security.Permissions;

namespace Galsavel.Framework.Imaging
{
    public static class ImageHelper
    {
        private static byte[] pngHeader = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
        public static bool HasPngHeader(string file)
        {
            try
            {
                using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    for (int i = 0; i < pngHeader.Length; i++)
                    {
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
    }
}
