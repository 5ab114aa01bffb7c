// Stand-in for the framework's DataSerializer: writes and reads save data as a versioned little-endian binary stream.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ColossalFramework.IO
{
	// Stream layout: the magic "DSER", the data version (UInt32), then the root object as WriteObject writes it.
	// Integers are little-endian, UInt24 takes 3 bytes; a string is a presence byte then a UTF-8 length-prefixed
	// string; an object is a presence byte then what its Serialize writes.
	public class DataSerializer
	{
		public enum Mode
		{
			Memory,
			File
		}

		private const uint MAGIC = 0x52455344u;

		private readonly BinaryWriter m_writer;

		private readonly BinaryReader m_reader;

		private readonly List<IDataContainer> m_readObjects = new List<IDataContainer>();

		public uint version { get; private set; }

		public Mode mode { get; private set; }

		private DataSerializer(Stream stream, Mode mode, bool write)
		{
			this.mode = mode;
			if (write)
			{
				m_writer = new BinaryWriter(stream, Encoding.UTF8, true);
			}
			else
			{
				m_reader = new BinaryReader(stream, Encoding.UTF8, true);
			}
		}

		public static void Serialize(Stream stream, Mode mode, uint version, IDataContainer data)
		{
			DataSerializer s = new DataSerializer(stream, mode, true);
			s.version = version;
			s.WriteUInt32(MAGIC);
			s.WriteUInt32(version);
			s.WriteObject(data);
			s.m_writer.Flush();
		}

		// Reads the root object, then calls AfterDeserialize on every object read, in the order they were created.
		public static T Deserialize<T>(Stream stream, Mode mode) where T : class, IDataContainer, new()
		{
			DataSerializer s = new DataSerializer(stream, mode, false);
			if (s.ReadUInt32() != MAGIC)
			{
				throw new InvalidDataException("Not a serialized data stream");
			}
			s.version = s.ReadUInt32();
			T data = s.ReadObject<T>();
			foreach (IDataContainer container in s.m_readObjects.ToArray())
			{
				container.AfterDeserialize(s);
			}
			return data;
		}

		public void WriteBool(bool value)
		{
			m_writer.Write(value);
		}

		public void WriteUInt8(uint value)
		{
			m_writer.Write((byte)value);
		}

		public void WriteUInt16(uint value)
		{
			m_writer.Write((ushort)value);
		}

		public void WriteUInt24(uint value)
		{
			m_writer.Write((byte)value);
			m_writer.Write((ushort)(value >> 8));
		}

		public void WriteUInt32(uint value)
		{
			m_writer.Write(value);
		}

		public void WriteULong64(ulong value)
		{
			m_writer.Write(value);
		}

		public void WriteInt8(int value)
		{
			m_writer.Write((sbyte)value);
		}

		public void WriteInt16(int value)
		{
			m_writer.Write((short)value);
		}

		public void WriteInt32(int value)
		{
			m_writer.Write(value);
		}

		public void WriteLong64(long value)
		{
			m_writer.Write(value);
		}

		public void WriteFloat(float value)
		{
			m_writer.Write(value);
		}

		public void WriteUniqueString(string value)
		{
			m_writer.Write(value != null);
			if (value != null)
			{
				m_writer.Write(value);
			}
		}

		public void WriteObject<T>(T value) where T : IDataContainer
		{
			m_writer.Write(value != null);
			if (value != null)
			{
				value.Serialize(this);
			}
		}

		public bool ReadBool()
		{
			return m_reader.ReadBoolean();
		}

		public uint ReadUInt8()
		{
			return m_reader.ReadByte();
		}

		public uint ReadUInt16()
		{
			return m_reader.ReadUInt16();
		}

		public uint ReadUInt24()
		{
			uint low = m_reader.ReadByte();
			return low | (uint)m_reader.ReadUInt16() << 8;
		}

		public uint ReadUInt32()
		{
			return m_reader.ReadUInt32();
		}

		public ulong ReadULong64()
		{
			return m_reader.ReadUInt64();
		}

		public int ReadInt8()
		{
			return m_reader.ReadSByte();
		}

		public int ReadInt16()
		{
			return m_reader.ReadInt16();
		}

		public int ReadInt32()
		{
			return m_reader.ReadInt32();
		}

		public long ReadLong64()
		{
			return m_reader.ReadInt64();
		}

		public float ReadFloat()
		{
			return m_reader.ReadSingle();
		}

		public string ReadUniqueString()
		{
			return m_reader.ReadBoolean() ? m_reader.ReadString() : null;
		}

		public T ReadObject<T>() where T : class, IDataContainer, new()
		{
			if (!m_reader.ReadBoolean())
			{
				return null;
			}
			T value = new T();
			m_readObjects.Add(value);
			value.Deserialize(this);
			return value;
		}
	}
}
