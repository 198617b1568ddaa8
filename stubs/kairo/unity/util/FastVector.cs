// Framework: unsynchronized vectors (Java Vector style) over List, untyped and typed.
using System.Collections.Generic;

namespace kairo.unity.util
{
	public class FastVector
	{
		private readonly List<object> list_ = new List<object>();

		public int Size()
		{
			return list_.Count;
		}

		public void AddElement(object o)
		{
			list_.Add(o);
		}

		public void InsertElementAt(object o, int index)
		{
			list_.Insert(index, o);
		}

		public object FirstElement()
		{
			return list_[0];
		}

		public object LastElement()
		{
			return list_[list_.Count - 1];
		}

		public void RemoveElementAt(int index)
		{
			list_.RemoveAt(index);
		}

		public void RemoveAllElements()
		{
			list_.Clear();
		}
	}

	public class FastVector<T>
	{
		private readonly List<T> list_ = new List<T>();

		public int Size()
		{
			return list_.Count;
		}

		public T ElementAt(int index)
		{
			return list_[index];
		}

		public void Add(T o)
		{
			list_.Add(o);
		}

		public void AddElement(T o)
		{
			list_.Add(o);
		}

		public void InsertElementAt(T o, int index)
		{
			list_.Insert(index, o);
		}

		public bool Contains(T o)
		{
			return list_.Contains(o);
		}

		public void RemoveElement(T o)
		{
			list_.Remove(o);
		}

		public void RemoveElementAt(int index)
		{
			list_.RemoveAt(index);
		}

		/// Empties the vector but keeps its storage for reuse.
		public void RemoveAllElementsKeep()
		{
			list_.Clear();
		}
	}
}
