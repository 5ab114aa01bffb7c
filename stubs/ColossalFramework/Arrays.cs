// Stand-in for the framework's Array8/Array16/Array32<T>: fixed-size item buffers whose slots are handed out and taken back through a free list.
namespace ColossalFramework
{
	// Slots are handed out lowest first, so the first CreateItem gives 0 (the managers create their item 0
	// themselves, e.g. DistrictManager's city-wide district 0 in Awake). ItemCount counts the slots in use.
	public class ArrayBase<T>
	{
		public T[] m_buffer;

		private readonly uint[] m_free;

		private uint m_freeCount;

		protected ArrayBase(uint size)
		{
			m_buffer = new T[size];
			m_free = new uint[size];
			for (uint i = 0; i < size; i++)
			{
				m_free[m_freeCount++] = size - 1 - i;
			}
		}

		protected bool Create(out uint item)
		{
			if (m_freeCount == 0)
			{
				item = 0;
				return false;
			}
			item = m_free[--m_freeCount];
			return true;
		}

		protected void Release(uint item)
		{
			m_free[m_freeCount++] = item;
		}

		public uint ItemCount()
		{
			return (uint)m_buffer.Length - m_freeCount;
		}

		// Marks every slot as in use; a loader then releases the slots that turn out empty.
		public void ClearUnused()
		{
			m_freeCount = 0;
		}
	}

	public class Array8<T> : ArrayBase<T>
	{
		public Array8(uint size) : base(size)
		{
		}

		public bool CreateItem(out byte item)
		{
			bool result = Create(out uint index);
			item = (byte)index;
			return result;
		}

		public void ReleaseItem(byte item)
		{
			Release(item);
		}
	}

	public class Array16<T> : ArrayBase<T>
	{
		public Array16(uint size) : base(size)
		{
		}

		public bool CreateItem(out ushort item)
		{
			bool result = Create(out uint index);
			item = (ushort)index;
			return result;
		}

		public void ReleaseItem(ushort item)
		{
			Release(item);
		}
	}

	public class Array32<T> : ArrayBase<T>
	{
		public Array32(uint size) : base(size)
		{
		}

		public bool CreateItem(out uint item)
		{
			return Create(out item);
		}

		public void ReleaseItem(uint item)
		{
			Release(item);
		}
	}
}
