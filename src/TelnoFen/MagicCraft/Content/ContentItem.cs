/*
 * Base of every content row type. ContentMapBase hands the row's values (the members of one AMF
 * object of a table) to SetRow and then calls Deserialize, where each entry type copies the
 * columns it knows into its fields through the TryGet methods and sets intKey or stringKey. A
 * missing column gives 0, 0f or null; numbers and strings convert into one another.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace TelnoFen.MagicCraft.Content
{
	public abstract class ContentItem
	{
		public int intKey;
		public string stringKey;

		private IDictionary<string, object> row_;

		internal void SetRow(IDictionary<string, object> row)
		{
			row_ = row;
		}

		public virtual void Deserialize()
		{
		}

		protected int TryGetInt(string key)
		{
			object value = TryGet(key, ValueType.Int);
			return value == null ? 0 : (int)value;
		}

		protected float TryGetFloat(string key)
		{
			object value = TryGet(key, ValueType.Float);
			return value == null ? 0f : (float)value;
		}

		protected string TryGetString(string key)
		{
			return (string)TryGet(key, ValueType.Stirng);
		}

		/// <summary>
		/// Gives the column as the asked type, or null when the row lacks it or it does not
		/// convert.
		/// </summary>
		private object TryGet(string key, ValueType type)
		{
			object value;
			if (row_ == null || !row_.TryGetValue(key, out value) || value == null)
				return null;

			try
			{
				switch (type)
				{
					case ValueType.Int:
						return value is string
							? (int)double.Parse((string)value, CultureInfo.InvariantCulture)
							: Convert.ToInt32(value, CultureInfo.InvariantCulture);
					case ValueType.Float:
						return Convert.ToSingle(value, CultureInfo.InvariantCulture);
					default:
						return Convert.ToString(value, CultureInfo.InvariantCulture);
				}
			}
			catch (FormatException)
			{
				return null;
			}
			catch (InvalidCastException)
			{
				return null;
			}
			catch (OverflowException)
			{
				return null;
			}
		}
	}
}
