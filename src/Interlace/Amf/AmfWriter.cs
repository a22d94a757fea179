/*
 * Writes values as AMF3. Accepted: null, bool, the integer types (as AMF3 integers when they fit
 * in 29 signed bits, else as doubles), float/double/decimal (always doubles), string, DateTime,
 * byte[], enums (as their int), AmfArray, AmfObject, any dictionary (as a dynamic anonymous
 * object with string keys) and any other list (as a dense array). Strings and traits are sent as
 * back references when repeated; objects are always written out in full.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Interlace.Amf
{
	/// <summary>
	/// WriteAmf3 picks an encoding by testing the value's type in a fixed order and recurses
	/// through WriteArray and WriteObject for nested values. The order matters: enums are caught
	/// before the integer types, strings before IEnumerable, and dictionaries before other
	/// enumerables. The string and traits tables belong to one writer, and a back reference names
	/// an index in them, so a whole message must come from a single instance. Write wraps that
	/// pattern around a MemoryStream.
	/// </summary>
	public class AmfWriter
	{
		/// <summary>
		/// The signed 29-bit range, -268435456 to 268435455; numbers outside it go out as doubles.
		/// </summary>
		private const int MinInteger = -(1 << 28);
		private const int MaxInteger = (1 << 28) - 1;

		private readonly BinaryWriter writer_;
		/// <summary>
		/// Maps each non-empty string to its position in the order it was first written, which is
		/// the same position the reader's string list gives it.
		/// </summary>
		private readonly Dictionary<string, int> strings_ = new Dictionary<string, int>();
		/// <summary>
		/// Keyed by the signature built in WriteObject, valued by the traits' order of first
		/// writing.
		/// </summary>
		private readonly Dictionary<string, int> traits_ = new Dictionary<string, int>();

		public AmfWriter(Stream stream)
		{
			writer_ = new BinaryWriter(stream);
		}

		/// <summary>
		/// Encodes one value as AMF3 bytes.
		/// </summary>
		public static byte[] Write(object value)
		{
			using (var stream = new MemoryStream())
			{
				var writer = new AmfWriter(stream);
				writer.WriteAmf3(value);
				// Flush before ToArray so every written byte has reached the stream.
				writer.writer_.Flush();
				return stream.ToArray();
			}
		}

		public void WriteAmf3(object value)
		{
			if (value == null)
			{
				writer_.Write(AmfMarkers.Null);
			}
			else if (value is bool)
			{
				writer_.Write((bool)value ? AmfMarkers.True : AmfMarkers.False);
			}
			else if (value is Enum)
			{
				WriteNumber(Convert.ToInt64(value));
			}
			else if (value is int || value is short || value is sbyte || value is byte || value is ushort || value is uint || value is long)
			{
				WriteNumber(Convert.ToInt64(value));
			}
			else if (value is ulong || value is float || value is double || value is decimal)
			{
				writer_.Write(AmfMarkers.Double);
				WriteDouble(Convert.ToDouble(value));
			}
			else if (value is string)
			{
				writer_.Write(AmfMarkers.String);
				WriteString((string)value);
			}
			else if (value is DateTime)
			{
				writer_.Write(AmfMarkers.Date);
				WriteU29(1);
				var utc = ((DateTime)value).ToUniversalTime();
				WriteDouble((utc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds);
			}
			else if (value is byte[])
			{
				var bytes = (byte[])value;
				writer_.Write(AmfMarkers.ByteArray);
				// The low bit 1 marks inline data, so 5 bytes give a header of 11.
				WriteU29((bytes.Length << 1) | 1);
				writer_.Write(bytes);
			}
			else if (value is AmfArray)
			{
				var array = (AmfArray)value;
				WriteArray(array.AssociativeElements, array.DenseElements);
			}
			else if (value is AmfObject)
			{
				var amfObject = (AmfObject)value;
				WriteObject(amfObject.Traits, amfObject.Properties);
			}
			else if (value is IDictionary)
			{
				var members = new Dictionary<string, object>();
				foreach (DictionaryEntry entry in (IDictionary)value)
					members[Convert.ToString(entry.Key)] = entry.Value;
				WriteObject(null, members);
			}
			else if (value is IEnumerable)
			{
				var dense = new List<object>();
				foreach (object item in (IEnumerable)value)
					dense.Add(item);
				WriteArray(null, dense);
			}
			else
			{
				throw new NotSupportedException("AMF3 cannot encode " + value.GetType());
			}
		}

		private void WriteNumber(long value)
		{
			if (value >= MinInteger && value <= MaxInteger)
			{
				writer_.Write(AmfMarkers.Integer);
				// Masking keeps the two's-complement low 29 bits: -1 becomes 0x1FFFFFFF, which the
				// reader's shift pair sign-extends back to -1.
				WriteU29((int)value & 0x1FFFFFFF);
			}
			else
			{
				writer_.Write(AmfMarkers.Double);
				WriteDouble(value);
			}
		}

		private void WriteU29(int value)
		{
			// The first three bytes carry 7 bits each, with the high bit set when more follow. For
			// example, 300 is written as 0x82 0x2C, and the reader rebuilds (2 << 7) | 0x2C = 300.
			if (value < 0x80)
			{
				writer_.Write((byte)value);
			}
			else if (value < 0x4000)
			{
				writer_.Write((byte)(((value >> 7) & 0x7F) | 0x80));
				writer_.Write((byte)(value & 0x7F));
			}
			else if (value < 0x200000)
			{
				writer_.Write((byte)(((value >> 14) & 0x7F) | 0x80));
				writer_.Write((byte)(((value >> 7) & 0x7F) | 0x80));
				writer_.Write((byte)(value & 0x7F));
			}
			else
			{
				// The fourth byte holds a full 8 bits, which is why the shifts are 22, 15 and 8
				// here.
				writer_.Write((byte)(((value >> 22) & 0x7F) | 0x80));
				writer_.Write((byte)(((value >> 15) & 0x7F) | 0x80));
				writer_.Write((byte)(((value >> 8) & 0x7F) | 0x80));
				writer_.Write((byte)(value & 0xFF));
			}
		}

		private void WriteDouble(double value)
		{
			// AMF doubles are big-endian, so the bytes are reversed on little-endian machines.
			byte[] bytes = BitConverter.GetBytes(value);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(bytes);
			writer_.Write(bytes);
		}

		private void WriteString(string value)
		{
			// The empty string never enters the table, matching the reader, which returns it
			// without storing it.
			if (value.Length == 0)
			{
				WriteU29(1);
				return;
			}

			int index;
			if (strings_.TryGetValue(value, out index))
			{
				// Low bit 0 marks a reference to the string at that index.
				WriteU29(index << 1);
				return;
			}

			strings_.Add(value, strings_.Count);
			byte[] bytes = Encoding.UTF8.GetBytes(value);
			// The length counts UTF-8 bytes, not characters: "é" is 2 bytes, so its header is 5.
			WriteU29((bytes.Length << 1) | 1);
			writer_.Write(bytes);
		}

		private void WriteArray(IDictionary<string, object> associative, IList<object> dense)
		{
			writer_.Write(AmfMarkers.Array);
			WriteU29((dense.Count << 1) | 1);

			if (associative != null)
			{
				foreach (var pair in associative)
				{
					WriteString(pair.Key);
					WriteAmf3(pair.Value);
				}
			}
			// An empty key ends the associative part and is written even when that part is empty.
			WriteString(string.Empty);

			foreach (object item in dense)
				WriteAmf3(item);
		}

		/// <summary>
		/// Null traits mean a dynamic anonymous object. Members named in the traits go out as sealed
		/// values in their order; the rest go out as dynamic members.
		/// </summary>
		private void WriteObject(AmfTraits traits, IDictionary<string, object> members)
		{
			if (traits == null)
				traits = new AmfTraits(string.Empty, AmfTraitsKind.Dynamic, null);
			if (traits.Kind == AmfTraitsKind.Externalizable)
				throw new NotSupportedException("Externalizable AMF3 objects are not supported");

			writer_.Write(AmfMarkers.Object);

			// Traits with the same kind, class name and ordered member names share one table
			// entry.
			string signature = traits.Kind + ":" + traits.ClassName + ":" + string.Join(",", traits.MemberNames);
			int index;
			if (traits_.TryGetValue(signature, out index))
			{
				// Low bits 01 mean an inline object with referenced traits, so index 2 gives 9.
				WriteU29((index << 2) | 1);
			}
			else
			{
				traits_.Add(signature, traits_.Count);
				int dynamicFlag = traits.Kind == AmfTraitsKind.Dynamic ? 8 : 0;
				// The low bits 11 mean inline object and inline traits. A dynamic anonymous object
				// with no sealed members gets a header of 11.
				WriteU29((traits.MemberNames.Count << 4) | dynamicFlag | 3);
				WriteString(traits.ClassName);
				foreach (string name in traits.MemberNames)
					WriteString(name);
			}

			foreach (string name in traits.MemberNames)
			{
				object memberValue;
				// A sealed member that is missing from the dictionary is written as Null.
				members.TryGetValue(name, out memberValue);
				WriteAmf3(memberValue);
			}

			if (traits.Kind == AmfTraitsKind.Dynamic)
			{
				foreach (var pair in members)
				{
					// Names already sent as sealed values are not sent again as dynamic members.
					if (traits.MemberNames.Contains(pair.Key))
						continue;
					WriteString(pair.Key);
					WriteAmf3(pair.Value);
				}
				WriteString(string.Empty);
			}
		}
	}
}
