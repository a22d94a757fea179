/*
 * Enum and bit-mask helpers.
 */
using System;

namespace TelnoFen.Utils
{
	public static class EnumUtils
	{
		/// <summary>
		/// Parses a member name or number, ignoring case; on failure value is defaultValue.
		/// </summary>
		public static bool TryParse<T>(string s, out T value, T defaultValue) where T : struct
		{
			if (!string.IsNullOrEmpty(s) && Enum.TryParse(s.Trim(), true, out value))
				return true;
			value = defaultValue;
			return false;
		}

		/// <summary>
		/// True when value has a bit in common with mask.
		/// </summary>
		public static bool Contains(int mask, int value)
		{
			return (mask & value) != 0;
		}

		/// <summary>
		/// The exponent of the highest set bit: 1 gives 0, 8 gives 3; 0 or less gives -1.
		/// </summary>
		public static int WhatPowerOfTwo(int value)
		{
			int power = -1;
			while (value > 0)
			{
				value >>= 1;
				power++;
			}
			return power;
		}
	}
}
