using System.Collections.Generic;
using System.IO;

namespace OptimizedSerialization
{
	/// <summary>
	/// Reads and writes one serializable object through its own ReadBinary and WriteBinary. The
	/// object must not be null; SerializationUtil.WriteClassSafe takes null too.
	/// </summary>
	public static class OptzSerializerClass<T> where T : IOptzSerializable, new()
	{
		public const int VERSION = 1;

		public static void Write(BinaryWriter aOutput, T aValue)
		{
			aValue.WriteBinary(aOutput);
		}

		public static void Read(BinaryReader aInput, out T aValue)
		{
			aValue = (T)new T().ReadBinary(aInput, VERSION);
		}
	}

	/// <summary>
	/// Reads and writes a collection of serializable objects: the count (-1 for a null
	/// collection), then each object, which may be null.
	/// </summary>
	public static class OptzSerializerClass<TCollection, TItem> where TCollection : ICollection<TItem>, new() where TItem : class, IOptzSerializable, new()
	{
		public static void Write(BinaryWriter aOutput, TCollection aCollection)
		{
			aOutput.Write(aCollection == null ? -1 : aCollection.Count);
			if (aCollection != null)
			{
				foreach (TItem xItem in aCollection)
				{
					SerializationUtil.WriteClassSafe(aOutput, xItem);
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
				SerializationUtil.ReadClassSafe(aInput, out xItem);
				aCollection.Add(xItem);
			}
		}
	}
}
