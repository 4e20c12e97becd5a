/*
 * Keeps List<T> contents unique or in sorted order. AddSorted asks FindInsertIndexBinarySearch for
 * a position, where -1 means past the end, and then appends or inserts there. The result stays
 * sorted only if the list was already sorted by the same ordering. The IComparable and IComparer
 * variants run the same recursive halving search.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// List extensions.
/// </summary>
public static class ListExtensions
{
	/// <summary>
	/// Adds the item only when the list does not hold it yet.
	/// </summary>
	public static void AddUnique<T>(this List<T> in_list, T in_item)
	{
		// Contains scans the whole list, so each call costs time in proportion to the list's
		// length.
		if(!in_list.Contains(in_item))
		{
			in_list.Add(in_item);
		}
	}
	
	public static int AddSorted<T>(this List<T> list, T item) where T : System.IComparable<T>
	{
		int retIndex = list.FindInsertIndexBinarySearch( item );
		// -1 comes back for an empty list or for an item greater than the last element, so
		// appending gives index Count - 1.
		if ( retIndex == -1 )
		{
			list.Add( item );
			retIndex = list.Count - 1;
		}
		else
		{
			list.Insert( retIndex, item );
		}
		return retIndex;
	}
	
	
	/// <summary>
	/// Shared by every call of the IComparable search: the public overload resets it, and the
	/// recursive overload counts recursion depth against a limit of 100.
	/// </summary>
	private static int loopCounter = 0;
	public static int FindInsertIndexBinarySearch<T>( this List<T> list, T item ) where T : System.IComparable<T>
	{
		loopCounter = 0;
		if ( list.Count == 0 )
			return -1;
		return FindInsertIndexBinarySearch( list, 0, list.Count - 1, item );
	}
	public static int FindInsertIndexBinarySearch<T>( List<T> list, int start, int end, T item ) where T : System.IComparable<T>
	{
		if ( ++loopCounter > 100 )
		{
			Debug.LogError( "Infinite loop! " + start + " " + end );
			return -1;
		}
	
		// After end = mid - 1, end can fall below start; for example start 0 and end -1 give mid
		// 0, because integer division truncates, so list[mid] is still a valid element.
		int mid = (start+end)/2;
	
		T other = list[mid];
	
		if ( start >= end)
		{
			// Example: for list 1,3,5 and item 4, mid 1 compares with 3 and start becomes 2. Then
			// start equals end at 5, and 4 <= 5 returns 2. Item 6 would give mid + 1 = 3, equal to
			// Count, so -1.
			if ( item.CompareTo( other ) <= 0 )
				return mid;
			else
			{
				if ( mid+1 < list.Count )
					return mid + 1;
				else
					return -1;
			}
		}
	
		// An equal element returns its own index, so the new item goes in front of it.
		if ( item.CompareTo( other ) < 0 )
		{
			end = mid-1;
			return FindInsertIndexBinarySearch( list, start, end, item);
		}
		else if ( item.CompareTo( other ) > 0 )
		{
			start = mid+1;
			return FindInsertIndexBinarySearch( list, start, end, item);
		}
		else
			return mid;
	}

	public static int FindInsertIndexBinarySearch<T>( this List<T> list, T item, IComparer<T> comparer)
	{
		if ( list.Count == 0 )
			return -1;
		return FindInsertIndexBinarySearch( list, 0, list.Count - 1, item, comparer );
	}
	public static int FindInsertIndexBinarySearch<T>( List<T> list, int start, int end, T item, IComparer<T> comparer)
	{
		int mid = (start+end)/2;
		
		T other = list[mid];
		
		if ( start >= end)
		{
			if ( comparer.Compare(item, other) <= 0 )
				return mid;
			else
			{
				if ( mid+1 < list.Count )
					return mid + 1;
				else
					return -1;
			}
		}
		
		if ( comparer.Compare(item, other) < 0 )
		{
			end = mid-1;
			return FindInsertIndexBinarySearch( list, start, end, item, comparer );
		}
		else if ( comparer.Compare(item, other) > 0)
		{
			start = mid+1;
			return FindInsertIndexBinarySearch( list, start, end, item, comparer );
		}
		else
			return mid;
	}

	public static int AddSorted<T>(this List<T> list, T item, IComparer<T> comparer )
	{
		int retIndex = list.FindInsertIndexBinarySearch( item, comparer );
		if ( retIndex == -1 )
		{
			list.Add( item );
			retIndex = list.Count - 1;
		}
		else
		{
			list.Insert( retIndex, item );
		}
		return retIndex;
	}


	
}
