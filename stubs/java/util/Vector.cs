// Framework: Java-style synchronized vector (java.util.Vector) over List<object>; Vector<T> adds typed access.
using System;
using System.Collections.Generic;

namespace java.util
{
	public class Vector
	{
		protected readonly List<object> list_ = new List<object>();

		public int Size()
		{
			lock (list_) { return list_.Count; }
		}

		/// <summary>
		/// A bad index throws ArgumentOutOfRangeException from List, unlike Java's Vector, which
		/// throws ArrayIndexOutOfBoundsException.
		/// </summary>
		public object ElementAt(int index)
		{
			lock (list_) { return list_[index]; }
		}

		public object Get(int index)
		{
			return ElementAt(index);
		}

		/// <summary>
		/// An empty vector throws InvalidOperationException here and in LastElement, where Java's
		/// Vector throws NoSuchElementException.
		/// </summary>
		public object FirstElement()
		{
			lock (list_)
			{
				if (list_.Count == 0) throw new InvalidOperationException("Vector is empty");
				return list_[0];
			}
		}

		public object LastElement()
		{
			lock (list_)
			{
				if (list_.Count == 0) throw new InvalidOperationException("Vector is empty");
				return list_[list_.Count - 1];
			}
		}

		public void AddElement(object obj)
		{
			lock (list_) { list_.Add(obj); }
		}

		public bool Add(object obj)
		{
			AddElement(obj);
			return true;
		}

		public void InsertElementAt(object obj, int index)
		{
			lock (list_) { list_.Insert(index, obj); }
		}

		public void SetElementAt(object obj, int index)
		{
			lock (list_) { list_[index] = obj; }
		}

		/// Index of the first element equal to obj (by Equals), or -1.
		public int IndexOf(object obj)
		{
			lock (list_) { return list_.IndexOf(obj); }
		}

		public void RemoveElementAt(int index)
		{
			lock (list_) { list_.RemoveAt(index); }
		}

		/// Removes the first element equal to obj; true if one was removed.
		public bool RemoveElement(object obj)
		{
			lock (list_) { return list_.Remove(obj); }
		}

		public void RemoveAllElements()
		{
			lock (list_) { list_.Clear(); }
		}
	}

	public class Vector<T> : Vector
	{
		public new T ElementAt(int index)
		{
			return (T)base.ElementAt(index);
		}

		public void AddElement(T obj)
		{
			base.AddElement(obj);
		}

		public bool Add(T obj)
		{
			return base.Add(obj);
		}

		public void SetElementAt(T obj, int index)
		{
			base.SetElementAt(obj, index);
		}
	}
}
