using System;
using System.Collections.Generic;
using System.IO;

namespace OptimizedSerialization
{
	/// <summary>
	/// Reads and writes one value of a primitive type: int, long, float, bool or string. A string
	/// is preceded by a flag telling whether it is null.
	/// </summary>
	public static class OptzSerializer<T>
	{
		public static void Write(BinaryWriter aOutput, T aValue)
		{
			object xValue = aValue;
			if (typeof(T) == typeof(int))
			{
				aOutput.Write((int)xValue);
			}
			else if (typeof(T) == typeof(long))
			{
				aOutput.Write((long)xValue);
			}
			else if (typeof(T) == typeof(float))
			{
				aOutput.Write((float)xValue);
			}
			else if (typeof(T) == typeof(bool))
			{
				aOutput.Write((bool)xValue);
			}
			else if (typeof(T) == typeof(string))
			{
				aOutput.Write(xValue != null);
				if (xValue != null)
				{
					aOutput.Write((string)xValue);
				}
			}
			else
			{
				throw new NotSupportedException("OptzSerializer cannot write " + typeof(T));
			}
		}

		public static void Read(BinaryReader aInput, out T aValue)
		{
			object xValue;
			if (typeof(T) == typeof(int))
			{
				xValue = aInput.ReadInt32();
			}
			else if (typeof(T) == typeof(long))
			{
				xValue = aInput.ReadInt64();
			}
			else if (typeof(T) == typeof(float))
			{
				xValue = aInput.ReadSingle();
			}
			else if (typeof(T) == typeof(bool))
			{
				xValue = aInput.ReadBoolean();
			}
			else if (typeof(T) == typeof(string))
			{
				xValue = aInput.ReadBoolean() ? aInput.ReadString() : null;
			}
			else
			{
				throw new NotSupportedException("OptzSerializer cannot read " + typeof(T));
			}
			aValue = (T)xValue;
		}
	}

	/// <summary>
	/// Reads and writes a collection of primitive values: the count (-1 for a null collection),
	/// then each value.
	/// </summary>
	public static class OptzSerializer<TCollection, TItem> where TCollection : ICollection<TItem>, new()
	{
		public static void Write(BinaryWriter aOutput, TCollection aCollection)
		{
			aOutput.Write(aCollection == null ? -1 : aCollection.Count);
			if (aCollection != null)
			{
				foreach (TItem xItem in aCollection)
				{
					OptzSerializer<TItem>.Write(aOutput, xItem);
				}
			}
		}

		public static void Read(BinaryReader aInput, ref TCollection aCollection)
		{
			int xCount = aInput.ReadInt32();
			if (xCount < 0)
			{
				aCollection = default(TCollection);
				return;
			}
			aCollection = new TCollection();
			for (int i = 0; i < xCount; i++)
			{
				TItem xItem;
				OptzSerializer<TItem>.Read(aInput, out xItem);
				aCollection.Add(xItem);
			}
		}
	}
}
