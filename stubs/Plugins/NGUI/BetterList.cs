// Stand-in for the NGUI UI library's BetterList<T> (NGUI 2.x), written for this build.
using System.Collections.Generic;

public class BetterList<T>
{
	public T[] buffer;
	public int size = 0;

	public IEnumerator<T> GetEnumerator()
	{
		if (buffer != null) for (int i = 0; i < size; ++i) yield return buffer[i];
	}

	public T this[int i] { get { return buffer[i]; } set { buffer[i] = value; } }

	void AllocateMore()
	{
		T[] newList = new T[buffer != null ? System.Math.Max(buffer.Length << 1, 32) : 32];
		if (buffer != null && size > 0) System.Array.Copy(buffer, newList, size);
		buffer = newList;
	}

	public void Clear() { size = 0; }
	public void Release() { size = 0; buffer = null; }

	public void Add(T item)
	{
		if (buffer == null || size == buffer.Length) AllocateMore();
		buffer[size++] = item;
	}

	public void Insert(int index, T item)
	{
		if (buffer == null || size == buffer.Length) AllocateMore();
		if (index < 0 || index >= size) { Add(item); return; }
		System.Array.Copy(buffer, index, buffer, index + 1, size - index);
		buffer[index] = item;
		++size;
	}

	public int IndexOf(T item)
	{
		if (buffer == null) return -1;
		EqualityComparer<T> cmp = EqualityComparer<T>.Default;
		for (int i = 0; i < size; ++i) if (cmp.Equals(buffer[i], item)) return i;
		return -1;
	}

	public bool Contains(T item) { return IndexOf(item) != -1; }

	public bool Remove(T item)
	{
		int i = IndexOf(item);
		if (i < 0) return false;
		RemoveAt(i);
		return true;
	}

	public void RemoveAt(int index)
	{
		if (buffer == null || index < 0 || index >= size) return;
		--size;
		System.Array.Copy(buffer, index + 1, buffer, index, size - index);
		buffer[size] = default(T);
	}

	public T Pop()
	{
		if (buffer == null || size == 0) return default(T);
		T val = buffer[--size];
		buffer[size] = default(T);
		return val;
	}

	public T[] ToArray()
	{
		T[] list = new T[size];
		if (size > 0) System.Array.Copy(buffer, list, size);
		return list;
	}

	public void Sort(System.Comparison<T> comparer)
	{
		if (size > 0) System.Array.Sort(buffer, 0, size, Comparer<T>.Create(comparer));
	}
}
