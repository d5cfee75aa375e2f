/*
 * Splits a command-line string into arguments, keeping each quoted run as one argument without its
 * quotes. When no string is given, it parses the process's own command line and drops the first
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Galsavel.Framework
{
	public static class CommandLineArguments {
		public static List<string> Parse(string arguments = null) {
			return Parse(false, arguments);
		}

		public static List<string> Parse(bool allowEscapedDoubleQuotes, string arguments = null) {
			Regex r;
			bool read = false;

			if(arguments == null) {
				arguments = Environment.CommandLine;
				read = true;
			}

			var args = new List<string>();

			// \"((\\\"|[^\"])*)\"+|[^\s]+
			r = new Regex(allowEscapedDoubleQuotes ? "\"((\\\\\"|[^\"])*)\"+|[^\\s]+" : "\"([^\"]*)\"+|[^\\s]+" , RegexOptions.None);
			string val;
			foreach(Match m in r.Matches(arguments)) {
				if(m.Success) {
					val = m.Value.Trim();
					// Group 1 is the text between the quotes; when escaping is allowed, each \"
					// inside it becomes a plain quote.
					if(m.Groups[1].Success)  {
						if(allowEscapedDoubleQuotes) {
							val = m.Groups[1].Value.Replace("\\\"", "\"");
						}
						else {
							val = m.Groups[1].Value;
						}
					}
					else {
						val = m.Groups[0].Value.Trim();
					}
					args.Add(val);
				}
			}
			
			if(read) {
				args.RemoveAt(0);
			}
			return args;
		}
	}
}
