using System;
using System.IO;
using Galsavel.Framework.IO;

namespace MidBoss
{
	/// <summary>
	/// The game's run log, "run.log" in the user files folder. It is opened on first use, so the
	/// previous run's log can still be read before that (see Program.DetectAMDVsyncCrash).
	/// </summary>
	public static class Log
	{
		public const string FileName = "run.log";

		private static readonly object sync = new object();
		private static Logger logger;
		private static string filePath;

		/// <summary>
		/// Writes to the run log, flushing after every write so the log is whole when the game crashes.
		/// </summary>
		private class RunLogger : Logger
		{
			public RunLogger(StreamWriter writer) : base(writer, true, false)
			{
			}
		}

		private static void Open()
		{
			lock (sync)
			{
				if (logger != null)
				{
					return;
				}
				string path = Path.Combine(Engine.GetLogPath(), FileName);
				var stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
				filePath = path;
				logger = new RunLogger(new StreamWriter(stream));
			}
		}

		/// <summary>
		/// The logger writing the run log.
		/// </summary>
		public static Logger Logger
		{
			get
			{
				Open();
				return logger;
			}
		}

		/// <summary>
		/// The full path of the run log.
		/// </summary>
		public static string FilePath
		{
			get
			{
				Open();
				return filePath;
			}
		}

		public static void WriteLine(string text)
		{
			Logger.WriteLine(text);
		}

		public static void WriteLine(string format, params object[] args)
		{
			Logger.WriteLine(format, args);
		}

		public static void WriteLine(LogType logType, string text)
		{
			Logger.WriteLine(logType, text);
		}

		public static void WriteLine(LogType logType, string format, params object[] args)
		{
			Logger.WriteLine(logType, format, args);
		}

		public static void Write(string text)
		{
			Logger.Write(text);
		}

		public static void Write(LogType logType, string text)
		{
			Logger.Write(logType, text);
		}

		/// <summary>
		/// Writes an exception's type, message and stack trace.
		/// </summary>
		/// <param name="logType">Log type.</param>
		/// <param name="exception">The exception.</param>
		/// <param name="innerExceptions">Whether to write the exceptions it wraps too.</param>
		public static void WriteException(LogType logType, Exception exception, bool innerExceptions = false)
		{
			Exception current = exception;
			while (current != null)
			{
				Logger.WriteLine(logType, current.GetType().FullName + ": " + current.Message);
				if (current.StackTrace != null)
				{
					Logger.WriteLine(logType, current.StackTrace);
				}
				current = innerExceptions ? current.InnerException : null;
				if (current != null)
				{
					Logger.WriteLine(logType, "Inner exception:");
				}
			}
		}
	}
}
