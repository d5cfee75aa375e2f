using System;
using System.IO;

namespace Galsavel.Framework.IO
{
    public static class PathHelper
    {
        /// <summary>
        /// The folder the program runs from, ending with a directory separator.
        /// </summary>
        public static string GetExecutableDirectory()
        {
            string dir = AppContext.BaseDirectory;
            if (!dir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                dir += Path.DirectorySeparatorChar;
            return dir;
        }

        /// <summary>
        /// Puts text between the name of a file and its extension: "save.xml" with "_old" gives "save_old.xml".
        /// </summary>
        public static string InsertBeforeExt(string path, string text)
        {
            string ext = Path.GetExtension(path);
            return path.Substring(0, path.Length - ext.Length) + text + ext;
        }

        /// <summary>
        /// A file name beside the given one that is free: "save_tmp.xml", else "save_tmp1.xml" and so on.
        /// </summary>
        public static string MakeTemporary(string path)
        {
            string temp = InsertBeforeExt(path, "_tmp");
            for (int i = 1; File.Exists(temp); i++)
            {
                temp = InsertBeforeExt(path, "_tmp" + i);
            }
            return temp;
        }
    }
}
