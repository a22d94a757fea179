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

		public NetworkWriter(byte[] buffer) : this() { }

		public short Position { get { return (short)stream_.Position; } }

		public void SeekZero() { stream_.Position = 0; stream_.SetLength(0); }

		public byte[] ToArray() { return stream_.ToArray(); }

		public byte[] AsArray() { return stream_.ToArray(); }

		public void Write(byte value) { writer_.Write(value); }
		public void Write(sbyte value) { writer_.Write(value); }
		public void Write(char value) { writer_.Write((ushort)value); }
		public void Write(bool value) { writer_.Write(value); }
		public void Write(short value) { writer_.Write(value); }
		public void Write(ushort value) { writer_.Write(value); }
		public void Write(int value) { writer_.Write(value); }
		public void Write(uint value) { writer_.Write(value); }
		public void Write(long value) { writer_.Write(value); }
		public void Write(ulong value) { writer_.Write(value); }
		public void Write(float value) { writer_.Write(value); }
		public void Write(double value) { writer_.Write(value); }
		public void Write(decimal value) { writer_.Write(value); }

		public void Write(string value)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(value ?? "");
			WritePackedUInt32((uint)bytes.Length);
			writer_.Write(bytes);
		}

		public void Write(Vector2 value) { Write(value.x); Write(value.y); }
		public void Write(Vector3 value) { Write(value.x); Write(value.y); Write(value.z); }
		public void Write(Vector4 value) { Write(value.x); Write(value.y); Write(value.z); Write(value.w); }
		public void Write(Quaternion value) { Write(value.x); Write(value.y); Write(value.z); Write(value.w); }
		public void Write(Color value) { Write(value.r); Write(value.g); Write(value.b); Write(value.a); }
		public void Write(Color32 value) { Write(value.r); Write(value.g); Write(value.b); Write(value.a); }
		public void Write(Rect value) { Write(value.x); Write(value.y); Write(value.width); Write(value.height); }
		public void Write(MessageBase msg) { msg.Serialize(this); }

		public void Write(byte[] buffer, int count) { writer_.Write(buffer, 0, count); }
		public void Write(byte[] buffer, int offset, int count) { writer_.Write(buffer, offset, count); }

		public void WriteBytesAndSize(byte[] buffer, int count)
		{
			if (buffer == null || count == 0)
			{
				WritePackedUInt32(0);
				return;
			}
			WritePackedUInt32((uint)count);
			writer_.Write(buffer, 0, count);
		}

		public void WriteBytesFull(byte[] buffer) { WriteBytesAndSize(buffer, buffer == null ? 0 : buffer.Length); }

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

		public NetworkReader() : this(new byte[0]) { }

		public NetworkReader(byte[] buffer) { buffer_ = buffer ?? new byte[0]; }

		public NetworkReader(NetworkWriter writer) : this(writer.ToArray()) { }

		public uint Position { get { return (uint)position_; } }
		public int Length { get { return buffer_.Length; } }

		public void SeekZero() { position_ = 0; }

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
		public sbyte ReadSByte() { return (sbyte)buffer_[Advance(1)]; }
		public char ReadChar() { return (char)ReadUInt16(); }
		public bool ReadBoolean() { return buffer_[Advance(1)] != 0; }
		public short ReadInt16() { return BitConverter.ToInt16(buffer_, Advance(2)); }
		public ushort ReadUInt16() { return BitConverter.ToUInt16(buffer_, Advance(2)); }
		public int ReadInt32() { return BitConverter.ToInt32(buffer_, Advance(4)); }
		public uint ReadUInt32() { return BitConverter.ToUInt32(buffer_, Advance(4)); }
		public long ReadInt64() { return BitConverter.ToInt64(buffer_, Advance(8)); }
		public ulong ReadUInt64() { return BitConverter.ToUInt64(buffer_, Advance(8)); }
		public float ReadSingle() { return BitConverter.ToSingle(buffer_, Advance(4)); }
		public double ReadDouble() { return BitConverter.ToDouble(buffer_, Advance(8)); }

		public decimal ReadDecimal()
		{
			int[] bits = { ReadInt32(), ReadInt32(), ReadInt32(), ReadInt32() };
			return new decimal(bits);
		}

		public string ReadString()
		{
			int count = (int)ReadPackedUInt32();
			return Encoding.UTF8.GetString(Take(count));
		}

		public Vector2 ReadVector2() { return new Vector2(ReadSingle(), ReadSingle()); }
		public Vector3 ReadVector3() { return new Vector3(ReadSingle(), ReadSingle(), ReadSingle()); }
		public Vector4 ReadVector4() { return new Vector4(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }
		public Quaternion ReadQuaternion() { return new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }
		public Color ReadColor() { return new Color(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }
		public Color32 ReadColor32() { return new Color32(ReadByte(), ReadByte(), ReadByte(), ReadByte()); }
		public Rect ReadRect() { return new Rect(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }

		public byte[] ReadBytes(int count) { return Take(count); }

		public byte[] ReadBytesAndSize()
		{
			int count = (int)ReadPackedUInt32();
			return count == 0 ? null : Take(count);
		}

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

		public override string ToString() { return "NetBuf sz:" + buffer_.Length + " pos:" + position_; }
	}
}
