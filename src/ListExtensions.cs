using System;
using System.Collections.Generic;

/// <summary>
/// The maker's list helpers, in the global namespace so every part of the game sees them.
/// </summary>
public static class ListExtensions
{
	/// <summary>
	/// Adds the item only if the list does not hold it yet; returns whether it was added.
	/// </summary>
	public static bool AddUnique<T>(this List<T> aList, T aItem)
	{
		if (aList.Contains(aItem))
		{
			return false;
		}
		aList.Add(aItem);
		return true;
	}

	/// <summary>
	/// Adds each item the list does not hold yet, in order.
	/// </summary>
	public static void AddRangeUnique<T>(this List<T> aList, IEnumerable<T> aItems)
	{
		foreach (T xItem in aItems)
		{
			aList.AddUnique(xItem);
		}
	}

	/// <summary>
	/// Removes one occurrence of each given item.
	/// </summary>
	public static void RemoveRange<T>(this List<T> aList, IEnumerable<T> aItems)
	{
		foreach (T xItem in aItems)
		{
			aList.Remove(xItem);
		}
	}

	/// <summary>
	/// Maps every item, in order, and keeps the results that are not null.
	/// </summary>
	public static List<TResult> CreateListNonNull<T, TResult>(this List<T> aList, Func<T, TResult?> aSelector) where TResult : struct
	{
		List<TResult> xResults = new List<TResult>(aList.Count);
		foreach (T xItem in aList)
		{
			TResult? xResult = aSelector(xItem);
			if (xResult.HasValue)
			{
				xResults.Add(xResult.Value);
			}
		}
		return xResults;
	}
}
