using System;
using System.Collections.Generic;
using Galsavel.Framework.IO;

namespace Galsavel.Framework
{
    /// <summary>
    /// The developer log: lines written here get their warning or error prefix and go to every registered logger.
    /// </summary>
    public static class Dev
    {
        private static readonly List<Logger> listeners = new List<Logger>();
        private static readonly DevLogger logger = new DevLogger();

        public static void RegisterListener(Logger listener)
        {
            lock (listeners)
            {
                if (!listeners.Contains(listener))
                    listeners.Add(listener);
            }
        }

        public static void UnregisterListener(Logger listener)
        {
            lock (listeners)
            {
                listeners.Remove(listener);
            }
        }

        public static void WriteLine(LogType logType, string format, params object[] arg)
        {
            logger.WriteLine(logType, arg.Length == 0 ? format : string.Format(format, arg));
        }

        /// <summary>
        /// Hands a finished line on to the listeners.
        /// </summary>
        public static void Log(string str)
        {
            Logger[] targets;
            lock (listeners)
            {
                targets = listeners.ToArray();
            }
            foreach (Logger target in targets)
            {
                target.Write(str);
            }
        }
    }
}
