/*
 * Time formatting helpers.
 */
using System;

namespace TelnoFen.Utils
{
	public static class TimeUtils
	{
		/// <summary>
		/// The time from nowTs to endTs (Unix seconds) as h:mm:ss, or 0:00:00 once it is over.
		/// </summary>
		public static string GetTimeLeft(int nowTs, int endTs)
		{
			TimeSpan left = TimeSpan.FromSeconds(Math.Max(0, endTs - nowTs));
			return string.Format("{0}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
		}
	}
}
