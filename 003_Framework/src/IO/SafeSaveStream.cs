using System;
using System.IO;

namespace Galsavel.Framework.IO
{
    /// <summary>
    /// A file stream that writes to a temporary file beside the target and, once closed without failing, keeps the
    /// old file as a backup ("_old") and puts the new one in its place. A failed save leaves the old file alone.
    /// </summary>
    public class SafeSaveStream : FileStream
    {
        private string fileName;
        private string tempName;
        private bool committed;

        public SafeSaveStream(string fileName)
            : this(fileName, PathHelper.MakeTemporary(fileName))
        {
        }

        private SafeSaveStream(string fileName, string tempName)
            : base(tempName, FileMode.Create)
        {
            this.fileName = fileName;
            this.tempName = tempName;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (committed)
                return;
            committed = true;
            if (Failed)
            {
                File.Delete(tempName);
                return;
            }
            try
            {
                if (File.Exists(fileName))
                {
                    File.Copy(fileName, PathHelper.InsertBeforeExt(fileName, "_old"), true);
                }
                File.Move(tempName, fileName, true);
            }
            catch (Exception e)
            {
                Failed = true;
                Exception = e;
            }
        }

        /// <summary>
        /// Set when the save went wrong; the file is then not replaced.
        /// </summary>
        public bool Failed { get; set; }

        public Exception Exception { get; set; }
    }
}
