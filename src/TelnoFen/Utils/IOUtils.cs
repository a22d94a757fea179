/*
 * File system helpers.
 */
using System.IO;

namespace TelnoFen.Utils
{
	public static class IOUtils
	{
		/// <summary>
		/// Deletes the folder with everything in it; a missing folder is not an error.
		/// </summary>
		public static void DeleteDirectory(string path)
		{
			if (Directory.Exists(path))
				Directory.Delete(path, true);
		}
	}
}
