/*
 * Reads AMF3 values from a stream. Values come back as the callers unbox them: int, double,
 * string, bool, null (for null and undefined), AmfArray, AmfObject (members of sealed and dynamic
 * traits alike in Properties), DateTime (UTC), byte[] and string for XML. Strings, objects and
 * traits are remembered in the three AMF3 reference tables, so back references resolve.
 * Externalizable objects and vectors are not supported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Interlace.Amf
{
	public class AmfReader
	{
		private readonly BinaryReader reader_;
		private readonly List<string> strings_ = new List<string>();
		private readonly List<object> objects_ = new List<object>();
		private readonly List<AmfTraits> traits_ = new List<AmfTraits>();

		public AmfReader(Stream stream)
		{
			reader_ = new BinaryReader(stream);
		}

		/// <summary>
		/// Reads one AMF3 value from the whole of the given bytes.
		/// </summary>
		public static object Read(byte[] data)
		{
			using (var stream = new MemoryStream(data))
			{
				return new AmfReader(stream).ReadAmf3();
			}
		}

		public object ReadAmf3()
		{
			byte marker = reader_.ReadByte();
			switch (marker)
			{
				case AmfMarkers.Undefined:
				case AmfMarkers.Null:
					return null;
				case AmfMarkers.False:
					return false;
				case AmfMarkers.True:
					return true;
				case AmfMarkers.Integer:
					// The 29 bits are signed: sign-extend from bit 28.
					int value = ReadU29();
					return (value << 3) >> 3;
				case AmfMarkers.Double:
					return ReadDouble();
				case AmfMarkers.String:
					return ReadString();
				case AmfMarkers.XmlDocument:
				case AmfMarkers.Xml:
					return ReadXml();
				case AmfMarkers.Date:
					return ReadDate();
				case AmfMarkers.Array:
					return ReadArray();
				case AmfMarkers.Object:
					return ReadObject();
				case AmfMarkers.ByteArray:
					return ReadByteArray();
				default:
					throw new InvalidDataException(string.Format("Unsupported AMF3 marker 0x{0:X2}", marker));
			}
		}

		private int ReadU29()
		{
			int result = 0;
			for (int i = 0; i < 3; i++)
			{
				byte b = reader_.ReadByte();
				if ((b & 0x80) == 0)
					return (result << 7) | b;
				result = (result << 7) | (b & 0x7F);
			}
			return (result << 8) | reader_.ReadByte();
		}

		private double ReadDouble()
		{
			byte[] bytes = reader_.ReadBytes(8);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(bytes);
			return BitConverter.ToDouble(bytes, 0);
		}

		private string ReadString()
		{
			int header = ReadU29();
			if ((header & 1) == 0)
				return strings_[header >> 1];

			int length = header >> 1;
			if (length == 0)
				return string.Empty;

			string value = Encoding.UTF8.GetString(reader_.ReadBytes(length));
			strings_.Add(value);
			return value;
		}

		private object ReadXml()
		{
			int header = ReadU29();
			if ((header & 1) == 0)
				return objects_[header >> 1];

			string value = Encoding.UTF8.GetString(reader_.ReadBytes(header >> 1));
			objects_.Add(value);
			return value;
		}

		private object ReadDate()
		{
			int header = ReadU29();
			if ((header & 1) == 0)
				return objects_[header >> 1];

			DateTime value = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(ReadDouble());
			objects_.Add(value);
			return value;
		}

		private object ReadByteArray()
		{
			int header = ReadU29();
			if ((header & 1) == 0)
				return objects_[header >> 1];

			byte[] value = reader_.ReadBytes(header >> 1);
			objects_.Add(value);
			return value;
		}

		private object ReadArray()
		{
			int header = ReadU29();
			if ((header & 1) == 0)
				return objects_[header >> 1];

			var array = new AmfArray();
			objects_.Add(array);

			// The associative part comes first and ends with an empty key.
			for (string key = ReadString(); key.Length != 0; key = ReadString())
				array.AssociativeElements[key] = ReadAmf3();

			int denseCount = header >> 1;
			for (int i = 0; i < denseCount; i++)
				array.DenseElements.Add(ReadAmf3());

			return array;
		}

		private object ReadObject()
		{
			int header = ReadU29();
			if ((header & 1) == 0)
				return objects_[header >> 1];

			AmfTraits traits;
			if ((header & 2) == 0)
			{
				traits = traits_[header >> 2];
			}
			else
			{
				if ((header & 4) != 0)
					throw new InvalidDataException("Externalizable AMF3 objects are not supported");

				var kind = (header & 8) != 0 ? AmfTraitsKind.Dynamic : AmfTraitsKind.Static;
				int memberCount = header >> 4;
				string className = ReadString();
				var names = new List<string>(memberCount);
				for (int i = 0; i < memberCount; i++)
					names.Add(ReadString());

				traits = new AmfTraits(className, kind, names);
				traits_.Add(traits);
			}

			var result = new AmfObject(traits);
			objects_.Add(result);

			foreach (string name in traits.MemberNames)
				result.Properties[name] = ReadAmf3();

			if (traits.Kind == AmfTraitsKind.Dynamic)
			{
				for (string key = ReadString(); key.Length != 0; key = ReadString())
					result.Properties[key] = ReadAmf3();
			}

			return result;
		}
	}
}
