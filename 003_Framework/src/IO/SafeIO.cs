using System;
using System.Collections.Generic;
using System.IO;

namespace Galsavel.Framework.IO
{
    public static class SafeIO
    {
        /// <summary>
        /// Saves a file through a <see cref="SafeSaveStream"/>; a save that throws leaves the old file in place
        /// and is reported by the stream.
        /// </summary>
        public static SafeSaveStream SaveFile(SafeSaveDelegate save, string fileName)
        {
            var stream = new SafeSaveStream(fileName);
            try
            {
                save(stream);
            }
            catch (Exception e)
            {
                stream.Failed = true;
                stream.Exception = e;
            }
            finally
            {
                stream.Dispose();
            }
            return stream;
        }

        /// <summary>
        /// The files a safe save leaves beside a file, newest first: the temporary files of saves that were not
        /// put in place (numbered in turn by <see cref="PathHelper.MakeTemporary"/>), then the backup of the file
        /// before the last save.
        /// </summary>
        public static IEnumerable<string> FindSafePaths(string fileName)
        {
            var temps = new Stack<string>();
            string temp = PathHelper.InsertBeforeExt(fileName, "_tmp");
            for (int i = 1; File.Exists(temp); i++)
            {
                temps.Push(temp);
                temp = PathHelper.InsertBeforeExt(fileName, "_tmp" + i);
            }
            foreach (string path in temps)
                yield return path;
            string old = PathHelper.InsertBeforeExt(fileName, "_old");
            if (File.Exists(old))
                yield return old;
        }
    }
}
