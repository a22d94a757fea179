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
            string[] currentParts = (current ?? string.Empty).Split('.');
            string[] requiredParts = (required ?? string.Empty).Split('.');

            for (int i = 0; i < Math.Max(currentParts.Length, requiredParts.Length); i++)
            {
                int currentPart = i < currentParts.Length ? Part(currentParts[i]) : 0;
                int requiredPart = i < requiredParts.Length ? Part(requiredParts[i]) : 0;
                if (currentPart != requiredPart)
                    return currentPart > requiredPart;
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
