// Stand-in for the framework's FastList<T>: a growable list whose buffer and size are open to the caller.
using System;

// Global namespace: ISimulationManager.cs reaches it with no framework using.
public class FastList<T>
{
	public T[] m_buffer;

	public int m_size;

	public T this[int index]
	{
		get { return m_buffer[index]; }
		set { m_buffer[index] = value; }
	}

	public void EnsureCapacity(int capacity)
	{
		if (m_buffer == null || m_buffer.Length < capacity)
		{
			T[] buffer = new T[Math.Max(capacity, m_buffer == null ? 4 : m_buffer.Length * 2)];
			if (m_size != 0)
			{
				Array.Copy(m_buffer, buffer, m_size);
			}
			m_buffer = buffer;
		}
	}

	public void Add(T item)
	{
		EnsureCapacity(m_size + 1);
		m_buffer[m_size++] = item;
	}

	// Removes the first equal item, keeping the order of the rest.
	public bool Remove(T item)
	{
		int index = m_buffer == null ? -1 : Array.IndexOf(m_buffer, item, 0, m_size);
		if (index < 0)
		{
			return false;
		}
		m_size--;
		Array.Copy(m_buffer, index + 1, m_buffer, index, m_size - index);
		m_buffer[m_size] = default(T);
		return true;
	}

	public bool Contains(T item)
	{
		return m_buffer != null && Array.IndexOf(m_buffer, item, 0, m_size) >= 0;
	}

	public void Clear()
	{
		if (m_buffer != null)
		{
			Array.Clear(m_buffer, 0, m_size);
		}
		m_size = 0;
	}

	public T[] ToArray()
	{
		T[] array = new T[m_size];
		if (m_size != 0)
		{
			Array.Copy(m_buffer, array, m_size);
		}
		return array;
	}
}
