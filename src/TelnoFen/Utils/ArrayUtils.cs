/*
 * Collection formatting for log lines.
 */
using System.Collections.Generic;
using System.Text;

namespace TelnoFen.Utils
{
	public static class ArrayUtils
	{
		/// <summary>
		/// "key=value" pairs joined by separator.
		/// </summary>
		public static string ArrayToString(IDictionary<string, object> dictionary, string separator)
		{
			var sb = new StringBuilder();
			foreach (var pair in dictionary)
			{
				if (sb.Length > 0)
					sb.Append(separator);
				sb.Append(pair.Key).Append('=').Append(pair.Value);
			}
			return sb.ToString();
		}
	}
}
