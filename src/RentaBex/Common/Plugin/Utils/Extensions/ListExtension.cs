/*
 * First returns index 0 and Last index Count - 1; an empty list throws
 * ArgumentOutOfRangeException.
 */
using System.Collections.Generic;

namespace RentaBex.Common.Plugin.Utils.Extensions
{
	public static class ListExtension
	{
		public static T First<T>(this List<T> aList)
		{
			return aList[0];
		}

		public static T Last<T>(this List<T> aList)
		{
			return aList[aList.Count - 1];
		}
	}
}
