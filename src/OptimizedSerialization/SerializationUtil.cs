/*
 * Writes and reads enums, nullable serializable objects and enum-keyed collections on a binary
 * stream, each Read mirroring its Write field for field, so a stream must be read back in the
 * order it was written. Collections reuse WriteEnum and WriteClassSafe per item, so a list of two
 * values A=0 and C=2 becomes the ints 2, 0, 2.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace OptimizedSerialization
{
	/// <summary>
	/// Binary forms of enums (as their int value), of objects that may be null (a presence flag
	/// first) and of enum lists and enum-keyed dictionaries (the count first, -1 for null).
	/// </summary>
	public static class SerializationUtil
	{
		public static void WriteEnum<T>(BinaryWriter aOutput, T aValue) where T : struct, Enum
		{
			aOutput.Write(Convert.ToInt32(aValue));
		}

		public static void ReadEnum<T>(BinaryReader aInput, out T aValue) where T : struct, Enum
		{
			// Enum.ToObject accepts any int, so a number with no named value still comes back as
			// that enum.
			aValue = (T)Enum.ToObject(typeof(T), aInput.ReadInt32());
		}

		public static void WriteClassSafe<T>(BinaryWriter aOutput, T aValue) where T : class, IOptzSerializable
		{
			aOutput.Write(aValue != null);
			if (aValue != null)
			{
				aValue.WriteBinary(aOutput);
			}
		}

		public static void ReadClassSafe<T>(BinaryReader aInput, out T aValue) where T : class, IOptzSerializable, new()
		{
			// The object is built with its parameterless constructor and read at
			// OptzSerializerClass's VERSION.
			aValue = aInput.ReadBoolean() ? (T)new T().ReadBinary(aInput, OptzSerializerClass<T>.VERSION) : null;
		}

		public static void WriteEnumList<T>(BinaryWriter aOutput, List<T> aList) where T : struct, Enum
		{
			aOutput.Write(aList == null ? -1 : aList.Count);
			if (aList != null)
			{
				foreach (T xValue in aList)
				{
					WriteEnum(aOutput, xValue);
				}
			}
		}

		public static void ReadEnumList<T>(BinaryReader aInput, out List<T> aList) where T : struct, Enum
		{
			int xCount = aInput.ReadInt32();
			// A negative count gives null and the loop does not run; otherwise the capacity is set
			// to the count up front.
			aList = xCount < 0 ? null : new List<T>(xCount);
			for (int i = 0; i < xCount; i++)
			{
				T xValue;
				ReadEnum(aInput, out xValue);
				aList.Add(xValue);
			}
		}

		public static void WriteEnumDictionary<TKey, TValue>(BinaryWriter aOutput, Dictionary<TKey, TValue> aDictionary) where TKey : struct, Enum where TValue : class, IOptzSerializable
		{
			aOutput.Write(aDictionary == null ? -1 : aDictionary.Count);
			if (aDictionary != null)
			{
				foreach (KeyValuePair<TKey, TValue> xPair in aDictionary)
				{
					WriteEnum(aOutput, xPair.Key);
					WriteClassSafe(aOutput, xPair.Value);
				}
			}
		}

		public static void ReadEnumDictionary<TKey, TValue>(BinaryReader aInput, out Dictionary<TKey, TValue> aDictionary) where TKey : struct, Enum where TValue : class, IOptzSerializable, new()
		{
			int xCount = aInput.ReadInt32();
			aDictionary = xCount < 0 ? null : new Dictionary<TKey, TValue>(xCount);
			for (int i = 0; i < xCount; i++)
			{
				TKey xKey;
				TValue xValue;
				ReadEnum(aInput, out xKey);
				ReadClassSafe(aInput, out xValue);
				// Add throws on a repeated key, so a stream holding the same enum key twice fails
				// here.
				aDictionary.Add(xKey, xValue);
			}
		}
	}
}
