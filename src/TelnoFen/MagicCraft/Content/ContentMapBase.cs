/*
 * Turns the tables of a content map (table name -> table, as in the root array's associative
 * part) into row objects. A table is an AmfArray of rows, each row an AmfObject; rows found in
 * the array's associative part count as well. A table missing from the map reads as empty.
 */
using System.Collections.Generic;
using Interlace.Amf;

namespace TelnoFen.MagicCraft.Content
{
	public abstract class ContentMapBase
	{
		private IDictionary<string, object> tables_;

		public void SetValues(IDictionary<string, object> tables)
		{
			tables_ = tables;
			Deserialize();
		}

		public virtual void Deserialize()
		{
		}

		/// <summary>
		/// One record from a single-row settings table.
		/// </summary>
		protected T FillSettings<T>(string table) where T : ContentItem, new()
		{
			var item = new T();
			foreach (var row in Rows(table))
			{
				item.SetRow(row);
				break;
			}
			item.Deserialize();
			return item;
		}

		protected Dictionary<int, T> ReadInt<T>(string table) where T : ContentItem, new()
		{
			var result = new Dictionary<int, T>();
			foreach (var row in Rows(table))
			{
				var item = new T();
				item.SetRow(row);
				item.Deserialize();
				result[item.intKey] = item;
			}
			return result;
		}

		protected Dictionary<string, T> ReadString<T>(string table) where T : ContentItem, new()
		{
			var result = new Dictionary<string, T>();
			foreach (var row in Rows(table))
			{
				var item = new T();
				item.SetRow(row);
				item.Deserialize();
				result[item.stringKey] = item;
			}
			return result;
		}

		private IEnumerable<IDictionary<string, object>> Rows(string table)
		{
			object value;
			if (tables_ == null || !tables_.TryGetValue(table, out value))
				yield break;

			var array = value as AmfArray;
			if (array == null)
			{
				var single = value as AmfObject;
				if (single != null)
					yield return single.Properties;
				yield break;
			}

			foreach (object row in array.DenseElements)
			{
				var amfObject = row as AmfObject;
				if (amfObject != null)
					yield return amfObject.Properties;
			}
			foreach (object row in array.AssociativeElements.Values)
			{
				var amfObject = row as AmfObject;
				if (amfObject != null)
					yield return amfObject.Properties;
			}
		}
	}
}
