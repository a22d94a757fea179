/*
 * Reads typed values out of AMF replies. AMF3 sends numbers as int or double depending on their
 * size, so numbers are converted to the asked type; a missing key or a null value reads as absent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Interlace.Amf;

namespace TelnoFen.MagicCraft
{
	public static class AmfHelper
	{
		public static bool TryGet<T>(AmfObject obj, string key, out T value)
		{
			value = default(T);
			object raw;
			if (obj == null || !obj.Properties.TryGetValue(key, out raw) || raw == null)
			{
				return false;
			}

			if (raw is T)
			{
				value = (T)raw;
				return true;
			}

			// Numbers (and their text) convert between int, double and string.
			if (raw is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
			{
				try
				{
					value = (T)Convert.ChangeType(raw, typeof(T), CultureInfo.InvariantCulture);
					return true;
				}
				catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
				{
				}
			}
			return false;
		}

		public static string AmfToString(AmfObject obj)
		{
			var text = new StringBuilder();
			Append(text, obj);
			return text.ToString();
		}

		static void Append(StringBuilder text, object value)
		{
			var amfObject = value as AmfObject;
			var amfArray = value as AmfArray;
			if (amfObject != null)
			{
				AppendMembers(text, amfObject.Properties);
			}
			else if (amfArray != null)
			{
				text.Append('[');
				for (int i = 0; i < amfArray.DenseElements.Count; i++)
				{
					if (i > 0)
						text.Append(", ");
					Append(text, amfArray.DenseElements[i]);
				}
				text.Append(']');
				if (amfArray.AssociativeElements.Count > 0)
					AppendMembers(text, amfArray.AssociativeElements);
			}
			else if (value == null)
			{
				text.Append("null");
			}
			else
			{
				text.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
		}

		static void AppendMembers(StringBuilder text, IDictionary<string, object> members)
		{
			text.Append('{');
			bool first = true;
			foreach (var pair in members)
			{
				if (!first)
					text.Append(", ");
				first = false;
				text.Append(pair.Key).Append(": ");
				Append(text, pair.Value);
			}
			text.Append('}');
		}
	}
}
