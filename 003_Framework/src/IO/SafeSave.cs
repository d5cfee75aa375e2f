using System.IO;
using System.Security.Cryptography;
using Galsavel.Framework.Collections;

namespace Galsavel.Framework.IO
{
    /// <summary>
    /// Contains a delegate to be executed when the safe save system attempts to save the file.  This can be a blocking
    /// function, but you should avoid excessive blocking as the save system will be unable to save while you are blocked.
    /// </summary>
    /// <param name="stream">The filestream the save system has set for you to save to.</param>
    public delegate void SafeSaveDelegate(Stream stream);
}
