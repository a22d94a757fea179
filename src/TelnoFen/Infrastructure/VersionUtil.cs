/*
 * Compares dotted version numbers ("1.2.10") part by part as numbers; a missing part counts as 0.
 */
using System;

namespace TelnoFen.Infrastructure
{
    public static class VersionUtil
    {
        /// <summary>
        /// True when the current version is the required one or newer.
        /// </summary>
        public static bool Compare(string current, string required)
        {
            string[] a = (current ?? string.Empty).Split('.');
            string[] b = (required ?? string.Empty).Split('.');

            for (int i = 0; i < Math.Max(a.Length, b.Length); i++)
            {
                int x = i < a.Length ? Part(a[i]) : 0;
                int y = i < b.Length ? Part(b[i]) : 0;
                if (x != y)
                    return x > y;
            }
            return true;
        }

        private static int Part(string part)
        {
            int value;
            return int.TryParse(part.Trim(), out value) ? value : 0;
        }
    }
}
