// Stand-in for the framework's EncodedArray: a run of values written and read as one compact block of a DataSerializer.
using System.Collections.Generic;

namespace ColossalFramework.IO
{
	// Block layout: the value count (UInt32), then the values: Bool 8 to a byte (low bit first), Byte one byte each,
	// UInt and ULong as base-128 varints, Long as zigzag varints. The whole block is buffered, so a reader may stop
	// early: EndRead leaves the stream after the block.
	public abstract class EncodedArray
	{
		private readonly DataSerializer m_serializer;

		private readonly List<ulong> m_values = new List<ulong>();

		private int m_readIndex;

		protected EncodedArray(DataSerializer s)
		{
			m_serializer = s;
		}

		protected void Add(ulong value)
		{
			m_values.Add(value);
		}

		protected ulong Next()
		{
			return m_values[m_readIndex++];
		}

		protected abstract bool packBits { get; }

		protected abstract bool varint { get; }

		protected void Load()
		{
			int count = (int)m_serializer.ReadUInt32();
			if (packBits)
			{
				for (int i = 0; i < count; i += 8)
				{
					uint bits = m_serializer.ReadUInt8();
					for (int j = i; j < count && j < i + 8; j++)
					{
						m_values.Add((bits >> (j - i)) & 1u);
					}
				}
				return;
			}
			for (int i = 0; i < count; i++)
			{
				if (!varint)
				{
					m_values.Add(m_serializer.ReadUInt8());
					continue;
				}
				ulong value = 0;
				for (int shift = 0; ; shift += 7)
				{
					uint b = m_serializer.ReadUInt8();
					value |= (ulong)(b & 0x7Fu) << shift;
					if ((b & 0x80u) == 0)
					{
						break;
					}
				}
				m_values.Add(value);
			}
		}

		public void EndWrite()
		{
			m_serializer.WriteUInt32((uint)m_values.Count);
			if (packBits)
			{
				for (int i = 0; i < m_values.Count; i += 8)
				{
					uint bits = 0;
					for (int j = i; j < m_values.Count && j < i + 8; j++)
					{
						bits |= (uint)m_values[j] << (j - i);
					}
					m_serializer.WriteUInt8(bits);
				}
				return;
			}
			foreach (ulong v in m_values)
			{
				ulong value = v;
				if (!varint)
				{
					m_serializer.WriteUInt8((uint)value);
					continue;
				}
				while (value >= 0x80)
				{
					m_serializer.WriteUInt8((uint)(value & 0x7F) | 0x80u);
					value >>= 7;
				}
				m_serializer.WriteUInt8((uint)value);
			}
		}

		public void EndRead()
		{
		}

		public class Bool : EncodedArray
		{
			private Bool(DataSerializer s) : base(s)
			{
			}

			protected override bool packBits => true;

			protected override bool varint => false;

			public static Bool BeginWrite(DataSerializer s)
			{
				return new Bool(s);
			}

			public static Bool BeginRead(DataSerializer s)
			{
				Bool array = new Bool(s);
				array.Load();
				return array;
			}

			public void Write(bool value)
			{
				Add(value ? 1UL : 0UL);
			}

			public bool Read()
			{
				return Next() != 0;
			}
		}

		public class Byte : EncodedArray
		{
			private Byte(DataSerializer s) : base(s)
			{
			}

			protected override bool packBits => false;

			protected override bool varint => false;

			public static Byte BeginWrite(DataSerializer s)
			{
				return new Byte(s);
			}

			public static Byte BeginRead(DataSerializer s)
			{
				Byte array = new Byte(s);
				array.Load();
				return array;
			}

			public void Write(byte value)
			{
				Add(value);
			}

			public byte Read()
			{
				return (byte)Next();
			}
		}

		public class UInt : EncodedArray
		{
			private UInt(DataSerializer s) : base(s)
			{
			}

			protected override bool packBits => false;

			protected override bool varint => true;

			public static UInt BeginWrite(DataSerializer s)
			{
				return new UInt(s);
			}

			public static UInt BeginRead(DataSerializer s)
			{
				UInt array = new UInt(s);
				array.Load();
				return array;
			}

			public void Write(uint value)
			{
				Add(value);
			}

			public uint Read()
			{
				return (uint)Next();
			}
		}

		public class ULong : EncodedArray
		{
			private ULong(DataSerializer s) : base(s)
			{
			}

			protected override bool packBits => false;

			protected override bool varint => true;

			public static ULong BeginWrite(DataSerializer s)
			{
				return new ULong(s);
			}

			public static ULong BeginRead(DataSerializer s)
			{
				ULong array = new ULong(s);
				array.Load();
				return array;
			}

			public void Write(ulong value)
			{
				Add(value);
			}

			public ulong Read()
			{
				return Next();
			}
		}

		public class Long : EncodedArray
		{
			private Long(DataSerializer s) : base(s)
			{
			}

			protected override bool packBits => false;

			protected override bool varint => true;

			public static Long BeginWrite(DataSerializer s)
			{
				return new Long(s);
			}

			public static Long BeginRead(DataSerializer s)
			{
				Long array = new Long(s);
				array.Load();
				return array;
			}

			// Zigzag: small negative and positive values both stay short.
			public void Write(long value)
			{
				Add((ulong)((value << 1) ^ (value >> 63)));
			}

			public long Read()
			{
				ulong value = Next();
				return (long)(value >> 1) ^ -(long)(value & 1);
			}
		}
	}
}
