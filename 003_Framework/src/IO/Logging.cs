using System;
using System.IO;
using System.Collections.Generic;

using Galsavel.Framework.Collections;
using Galsavel.Framework.Threading;

namespace Galsavel.Framework.IO {
	public abstract class Logger : IDisposable {
		#region Variables
		/// <summary>
		/// Logging StreamWriter.
		/// </summary>
		protected StreamWriter logWriter;
		/// <summary>
		/// True to filter duplicate warnings
		/// </summary>
		private bool filterDuplicateWarnings;
		/// <summary>
		/// List of warnings issued previously.
		/// </summary>
		private List<string> warnings;
		/// <summary>
		/// determines if the stream is flushed after every write
		/// </summary>
		private bool autoFlush;
		/// <summary>
		/// determines whether warnings and errors have preceding spaces to indent them
		/// </summary>
		private bool indentWarningsAndErrors = true;

		/// <summary>
		/// Enforces synchronization.
		/// </summary>
		protected Lock _lock = new Lock();
		#endregion

		public Logger(StreamWriter writer, bool autoFlush, bool filterDuplicateWarnings) {
			this.logWriter = writer;
			this.autoFlush = autoFlush;
			this.filterDuplicateWarnings = filterDuplicateWarnings;
			if(this.logWriter != null)
				this.logWriter.AutoFlush = false;
			this.warnings = new List<string>();
		}

		#region Writing methods
		//WriteLine methods
		/// <summary>
		/// Writes an object to the log
		/// </summary>
		/// <param name="obj">Object.</param>
		public void WriteLine(object obj) {
			WriteLine(obj.ToString());
		}

		/// <summary>
		/// Writes text to the log
		/// </summary>
		/// <param name="text">Text.</param>
		public void WriteLine(string text) {
			WriteLine(LogType.None, text);
		}

		/// <summary>
		/// Writes a formatted line to the log
		/// </summary>
		/// <param name="format">Format.</param>
		/// <param name="arg">Argument.</param>
		public void WriteLine(string format, params object[] arg) {
			WriteLine(LogType.None, format, arg);
		}

		/// <summary>
		/// Writes a formatted line to the log
		/// </summary>
		/// <param name="logType">Log type.</param>
		/// <param name="format">Format.</param>
		/// <param name="arg">Argument.</param>
		public void WriteLine(LogType logType, string format, params object[] arg) {
			WriteLine(logType, String.Format(format, arg));
		}

		/// <summary>
		/// Writes a line to the log
		/// </summary>
		/// <param name="logType">Log type.</param>
		/// <param name="text">Text.</param>
		public virtual void WriteLine(LogType logType, string text) {
			Write(logType, text + Environment.NewLine);
		}


		// Write methods
		/// <summary>
		/// Writes an object to the log
		/// </summary>
		/// <param name="obj">Object.</param>
		public void Write(object obj) {
			Write(obj.ToString());
		}

		/// <summary>
		/// Writes a formatted string to the log
		/// </summary>
		/// <param name="format">Format.</param>
		/// <param name="arg">Argument.</param>
		public void Write(string format, params object[] arg) {
			Write(LogType.None, format, arg);
		}

		/// <summary>
		/// Writes a string to the log
		/// </summary>
		/// <param name="text">Text.</param>
		public void Write(string text) {
			Write(LogType.None, text);
		}

		/// <summary>
		/// Writes a formatted string to the log
		/// </summary>
		/// <param name="logType">Log type.</param>
		/// <param name="format">Format.</param>
		/// <param name="arg">Argument.</param>
		public void Write(LogType logType, string format, params object[] arg) {
			Write(logType, String.Format(format, arg));
		}


		/// <summary>
		/// Writes a string to the log
		/// </summary>
		/// <param name="logType">Log type.</param>
		/// <param name="text">Text.</param>
		public virtual void Write(LogType logType, string text) {
			using(this._lock.Enter()) {
				// Process the text
				string processedStr = ProcessText(logType, text);

				// if it's not null, write it to the file
				if(processedStr != null) {
					WriteString(processedStr);
				}
			}
		}

		/// <summary>
		/// Processes the text (i.e. adds [WARNING], filter warnings...)
		/// </summary>
		/// <returns>Processed text.</returns>
		/// <param name="logType">Log Type.</param>
		/// <param name="text">Text.</param>
		protected string ProcessText(LogType logType, string text) {
			string prefix = "";
			// Add the prefix depending on log type
			switch(logType) {
				case LogType.Error:
					prefix = (this.indentWarningsAndErrors ? "        " : "") + "[ERROR] ";
					break;
				case LogType.Warning:
					prefix = (this.indentWarningsAndErrors ? "    " : "") + "[WARNING] ";
					// Filter out duplicate warnings
					if(this.FilterDuplicateWarnings) {
						if(warnings.Contains(text))
							return null;
						warnings.Add(text);
					}
					break;
			}

			return prefix + text;
		}

		/// <summary>
		/// Writes the string. This should be overridden in order to do the actual logging
		/// To log to the console, call base.WriteString, then Console.Write
		/// </summary>
		/// <param name="str">String.</param>
		protected virtual void WriteString(string str) {
			this.logWriter.Write(str);
			if(this.autoFlush)
				this.logWriter.Flush();
		}
		#endregion

		#region Closing methods
		/// <summary>
		/// Close this instance.
		/// </summary>
		public void Close() {
			if(this.logWriter != null)
				this.logWriter.Close();
		}

		/// <summary>
		/// Dispose this instance.
		/// </summary>
		public void Dispose() {
			Close();
			if(this.logWriter != null)
				this.logWriter.Dispose();
		}
		#endregion

		#region Properties
		/// <summary>
		/// True to filter duplicate warnings
		/// </summary>
		public bool FilterDuplicateWarnings {
			get {
				return filterDuplicateWarnings;
			}
			set {
				filterDuplicateWarnings = value;
			}
		}

		/// <summary>
		/// True to automatically flush every time a string is written to the file
		/// </summary>
		public bool AutoFlush {
			get {
				return autoFlush;
			}
			set {
				autoFlush = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to pad warnings and errors
		/// </summary>
		/// <value><c>true</c> to indent warnings and errors; otherwise, <c>false</c>.</value>
		public bool IndentWarningsAndErrors {
			get {
				return indentWarningsAndErrors;
			}
			set {
				indentWarningsAndErrors = value;
			}
		}
		#endregion
	}

	public class BufferLogger : Logger {
		#region Events
		private LineAddedDelegate lineAdded;
		/// <summary>
		/// The OnLineAdded event
		/// </summary>
		public event LineAddedDelegate OnLineAdded {
			add {
				lineAdded += value;
			}
			remove {
				lineAdded -= value;
			}
		}

		private BufferChangeDelegate bufferChanged;
		/// <summary>
		/// An event that occurs when the buffer changes
		/// </summary>
		public event BufferChangeDelegate OnBufferChange {
			add {
				bufferChanged += value;
			}
			remove {
				bufferChanged -= value;
			}
		}
		#endregion

		#region Variables
		private string currentLine;
		private Buffer<string> buffer;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="Galsavel.Framework.IO.BufferLogger"/> class with the specified
		/// capacity.
		/// </summary>
		/// <param name="capacity">Capacity of the buffer.</param>
		public BufferLogger(int capacity) : base(null, false, true) {
			this.buffer = new Buffer<string>(capacity);
			this.currentLine = "";
		}

		public override void Write(LogType logType, string text) {
			using(this._lock.Enter()) {
				WriteString(ProcessText(logType, text));
			}
		}

		protected override void WriteString(string str) {
			// raw dump into the buffer
			// split lines into separate lines and add them to the buffer
			this.currentLine += str;

			// Flush the buffer (assumes writing speed > ReadAll speed and takes care of issues involving
			// mismatch in read/write speeds)
			Flush();
		}

		#region Buffer management
		protected virtual void Flush() {
			bool newLines = false;
			lock(buffer.SyncRoot) {
				string str = currentLine.Replace("\r", "");
				// Split lines
				string[] lines = str.Split('\n');
				for(int i = 0; i < lines.Length - 1; i++) {
					// Handle all except the last, where no \n at the end
					string line = lines[i];
					buffer.Add(line);

					if(this.lineAdded != null)
						this.lineAdded(this, line);
					// Delete the line from the current line
					currentLine = currentLine.Remove(0, line.Length);
					if(currentLine.StartsWith(Environment.NewLine)) {
						currentLine = currentLine.Remove(0, Environment.NewLine.Length);
					} else if(currentLine.StartsWith("\r")) {
						currentLine = currentLine.Remove(0, 1);
					} else if(currentLine.StartsWith("\n")) {
						currentLine = currentLine.Remove(0, 1);
					}
					newLines = true;
				}
				if(currentLine.Replace("\r", "").EndsWith("\n")) {
					// Manually add the last one
					string line = lines[lines.Length - 1];
					buffer.Add(line);
					if(this.lineAdded != null)
						this.lineAdded(this, line);
					newLines = true;
					currentLine = "";
				} else {
					currentLine = lines[lines.Length - 1];
				}
			}
			if(newLines && this.bufferChanged != null)
				this.bufferChanged(this);
		}

		/// <summary>
		/// Gets the buffer.
		/// </summary>
		/// <value>The buffer of lines. Lines are ordered from latest to earliest
		/// per enumeration</value>
		public Buffer<string> Buffer {
			get {
				return this.buffer;
			}
		}
		#endregion
	}
}
