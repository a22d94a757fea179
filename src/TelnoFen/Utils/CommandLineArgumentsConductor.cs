/*
 * Reads the program's command line as key=value pairs (gamestate=MainMenu url=127.0.0.1 ...).
 * Keys are lower-cased; arguments without '=' are skipped, and a later key replaces an earlier one.
 */
using System;
using System.Collections.Generic;

namespace TelnoFen.Utils
{
	public static class CommandLineArgumentsConductor
	{
		public static Dictionary<string, string> GetArguments()
		{
			var result = new Dictionary<string, string>();
			string[] args = Environment.GetCommandLineArgs();
			// The first entry is the program itself.
			for (int i = 1; i < args.Length; i++)
			{
				int separator = args[i].IndexOf('=');
				if (separator <= 0)
					continue;
				string key = args[i].Substring(0, separator).TrimStart('-').ToLowerInvariant();
				result[key] = args[i].Substring(separator + 1);
			}
			return result;
		}
	}
}
