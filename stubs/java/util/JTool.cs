// Framework: builds fully allocated jagged arrays, as Java's new int[a][b][c] does.
using System;

namespace java.util
{
	public static class JTool
	{
		/// T is a jagged array type (e.g. int[][][]); dims gives the length of each level.
		public static T MakeArray<T>(int[] dims)
		{
			return (T)(object)Make(typeof(T), dims, 0);
		}

		private static Array Make(Type type, int[] dims, int level)
		{
			Type elem = type.GetElementType();
			Array arr = Array.CreateInstance(elem, dims[level]);
			if (level + 1 < dims.Length)
			{
				for (int i = 0; i < dims[level]; i++)
				{
					arr.SetValue(Make(elem, dims, level + 1), i);
				}
			}
			return arr;
		}
	}
}
