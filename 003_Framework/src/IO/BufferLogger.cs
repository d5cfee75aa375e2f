/*
 * Declares the line-added and buffer-changed logger callback signatures and a LogType enum whose
 * aliases share only three values: None, Warning and Error.
 */
namespace Galsavel.Framework.IO
{
    public delegate void LineAddedDelegate(BufferLogger logger, string line);
    public delegate void BufferChangeDelegate(BufferLogger logger);
    public enum LogType
    {
        None,
        Warning,
        Error,
        Normal = None,
        Info = None,
        Hint = None,
        Debug = None,
        Developer = None,
        System = None,
        Warn = Warning,
        Fatal = Error,
        UnhandledException = Error
    }
}
