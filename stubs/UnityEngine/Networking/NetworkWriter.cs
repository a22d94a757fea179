// Stand-ins for UNet's NetworkWriter and NetworkReader. Both ends of every connection are this
// stand-in, so the byte encoding is its own: little-endian fixed-size values, packed integers as
// 7-bit groups, strings as a packed byte count and UTF-8 (null is written as ""). Casting a
// negative int to UInt32 for WritePackedUInt32 and back to int on reading gives the same int.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
	public class NetworkWriter
	{
		readonly MemoryStream stream_ = new MemoryStream();
		readonly BinaryWriter writer_;

		public NetworkWriter() { writer_ = new BinaryWriter(stream_, Encoding.UTF8, true); }

		public byte[] ToArray() { return stream_.ToArray(); }
		public void Write(bool value) { writer_.Write(value); }
		public void Write(ushort value) { writer_.Write(value); }
		public void Write(float value) { writer_.Write(value); }

		public void Write(string value)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(value ?? "");
			WritePackedUInt32((uint)bytes.Length);
			writer_.Write(bytes);
		}

		public void Write(Vector2 value) { Write(value.x); Write(value.y); }
		public void Write(Vector3 value) { Write(value.x); Write(value.y); Write(value.z); }
		public void Write(Quaternion value) { Write(value.x); Write(value.y); Write(value.z); Write(value.w); }
		public void Write(Color value) { Write(value.r); Write(value.g); Write(value.b); Write(value.a); }

		public void WritePackedUInt32(uint value) { WritePackedUInt64(value); }

		public void WritePackedUInt64(ulong value)
		{
			do
			{
				byte b = (byte)(value & 0x7F);
				value >>= 7;
				if (value != 0)
				{
					b |= 0x80;
				}
				writer_.Write(b);
			}
			while (value != 0);
		}
	}

	public class NetworkReader
	{
		readonly byte[] buffer_;
		int position_;

		public NetworkReader(byte[] buffer) { buffer_ = buffer ?? new byte[0]; }

		byte[] Take(int count)
		{
			if (count < 0 || position_ + count > buffer_.Length)
			{
				throw new IndexOutOfRangeException("NetworkReader: read past the end of the message (" + (position_ + count) + " > " + buffer_.Length + ")");
			}
			byte[] b = new byte[count];
			Buffer.BlockCopy(buffer_, position_, b, 0, count);
			position_ += count;
			return b;
		}

		int Advance(int count)
		{
			if (position_ + count > buffer_.Length)
			{
				throw new IndexOutOfRangeException("NetworkReader: read past the end of the message (" + (position_ + count) + " > " + buffer_.Length + ")");
			}
			int at = position_;
			position_ += count;
			return at;
		}

		public byte ReadByte() { return buffer_[Advance(1)]; }
		public bool ReadBoolean() { return buffer_[Advance(1)] != 0; }
		public ushort ReadUInt16() { return BitConverter.ToUInt16(buffer_, Advance(2)); }
		public float ReadSingle() { return BitConverter.ToSingle(buffer_, Advance(4)); }

		public string ReadString()
		{
			int count = (int)ReadPackedUInt32();
			return Encoding.UTF8.GetString(Take(count));
		}

		public Vector2 ReadVector2() { return new Vector2(ReadSingle(), ReadSingle()); }
		public Vector3 ReadVector3() { return new Vector3(ReadSingle(), ReadSingle(), ReadSingle()); }
		public Quaternion ReadQuaternion() { return new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }
		public Color ReadColor() { return new Color(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }

		public uint ReadPackedUInt32() { return (uint)ReadPackedUInt64(); }

		public ulong ReadPackedUInt64()
		{
			ulong value = 0;
			int shift = 0;
			while (true)
			{
				byte b = ReadByte();
				value |= (ulong)(b & 0x7F) << shift;
				if ((b & 0x80) == 0)
				{
					return value;
				}
				shift += 7;
			}
		}

		/// A new TMsg filled by its Deserialize from the rest of the message.
		public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
		{
			TMsg msg = new TMsg();
			msg.Deserialize(this);
			return msg;
		}
	}
}
