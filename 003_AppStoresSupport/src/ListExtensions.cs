/*
 * Extension helpers for IList<T>: in-place shuffling, swapping, random picks, removal from the
 * end, index wrapping, element-wise comparison, stable sorting and joining into strings.
 * GetListSlice returns a ListSlice, a view over a range of the original list. The view reads,
 * writes and removes through to that list instead of copying elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ListExtensions
{
    #region IList<T> extensions
    public static void Shuffle<T>(this IList<T> list)
    {
        // Seeds a new System.Random on each call; pass a generator to reuse one or to get a
        // repeatable order.
        Shuffle(list, new System.Random());
    }

    /// <summary>
    /// Fisher–Yates from the end: each pass picks k from 0 to n-1 and swaps list[k] into position
    /// n-1. For 3 items, slot 2 gets one of 3 and then slot 1 gets one of 2; lists of 0 or 1
    /// elements are left unchanged.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list, System.Random generator)
    {
        int n = list.Count;
        while (n > 1)
        {
            int k = generator.Next(n);
            n--;
            T temp = list[k];
            list[k] = list[n];
            list[n] = temp;
        }
    }

    public static void Swap<T>(this IList<T> list, int index1, int index2)
    {
        T tmp = list[index1];
        list[index1] = list[index2];
        list[index2] = tmp;
    }

    public static T ChooseRandom<T>(this IList<T> list)
    {
        // Unity's int Range excludes its maximum, so the index runs from 0 to Count-1.
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    public static T Last<T>(this IList<T> list)
    {
        // Needs a non-empty list, and so does RemoveLast.
        return list[list.Count - 1];
    }

    public static void RemoveLast<T>(this IList<T> list)
    {
        list.RemoveAt(list.Count - 1);
    }

    public static bool RemoveLastOccurrenceOf<T>(this IList<T> list, T item)
    {
        var length = list.Count;
        for (var i = length - 1; i >= 0; i--) //backwards because we want the last occurrence of item
        {
            // Returns at the first match found from the end, so only one element is removed even
            // if there are duplicates.
            if (list[i].Equals(item))
            {
                list.RemoveAt(i);
                return true;
            }
        }
        return false;
    }

    public static int WrapIndex<T>(this IList<T> list, int index)
    {
        var length = list.Count;
        // Adding length once lets small negative indexes wrap: with length 5, -1 gives 4 and 5
        // gives 0. Indexes below -length still come out negative.
        return ((index + length) % length);
    }

    public static bool SequenceEquals<T>(this IList<T> l1, IList<T> l2)
    {
        // null lists sequence equal to null or empty lists.  This is by design to support
        // scriptable object arrays in the editor on first use, when they are actually
        // null, but are compared later.
        if (l1 == null || l1.Count == 0)
        {
            return l2 == null || l2.Count == 0;
        }
        if (l2 == null || l2.Count == 0)
        {
            return false;
        }

        // Both lists are non-empty here; once the counts match, elements are compared pairwise in
        // order with Equals.
        if (l1.Count != l2.Count)
        {
            return false;
        }
        for (var i = 0; i < l1.Count; i++)
        {
            if (!l1[i].Equals(l2[i]))
            {
                return false;
            }
        }
        return true;
    }


    //Stable (meaning that it preserves the relative order of equal elements), simple (no fancy mathmatical opertaions), and hopefully efficient for small fixed length arrays.
    public static void StableInsertionSort<T>(this IList<T> list, Comparison<T> comparison)
    {
        var n = list.Count;
        for (int i = 1; i < n; i++)
        {
            // Moves list[i] left only while it is strictly smaller than its neighbour, so it stops
            // behind an equal element, which keeps equal elements in order. E.g. [3,1,2]: i=1
            // gives [1,3,2], then i=2 gives [1,2,3].
            for (var j = i; j > 0 && comparison(list[j], list[j - 1]) < 0; j--)
            {
                list.Swap(j, j - 1);
            }
        }
    }

    /// <summary>
    /// endIndex is exclusive: a slice from 2 to 5 covers indexes 2, 3 and 4.
    /// </summary>
    public static ListSlice<T> GetListSlice<T>(this IList<T> list, int startIndex, int endIndex)
    {
        return new ListSlice<T>(list, startIndex, endIndex);
    }

    public static string ToStringAllElements<T>(this IList<T> list, string separator = ", ", Func<T, string> mapper = null)
    {
        if (mapper == null) { mapper = defaultMapper; }
        var strings = new List<string>(list.Count);
        for (var i = 0; i < list.Count; i++)
        {
            strings.Add(mapper(list[i]));
        }
        // With the default separator, [1,2,3] becomes "1, 2, 3"; an empty list gives an empty
        // string.
        return String.Join(separator, strings);
    }
    public static string ToStringLineAllElements<T>(this IList<T> list, Func<T, string> mapper = null)
    {
        // Same join with one element per line.
        return list.ToStringAllElements("\n", mapper);
    }
    #endregion

    static string defaultMapper<T>(T item) { return item.ToString(); }
}



//Inspired by http://stackoverflow.com/questions/9770381/c-sharp-generic-list-sub-list-without-copying
public class ListSlice<T> : IList<T>
{
    /// <summary>
    /// The underlying list is shared, not copied; the slice covers startIndex up to but not
    /// including endIndex.
    /// </summary>
    IList<T> list;
    int startIndex, endIndex;

    public T this[int index]
    {
        // Slice index 0 maps to list[startIndex], and writes go straight into the underlying list.
        get => list[startIndex + index];
        set => list[startIndex + index] = value;
    }

    public int Count { get => endIndex - startIndex; }
    public bool IsReadOnly { get => false; }

    public ListSlice(IList<T> list, int startIndex, int endIndex)
    {
        Setup(list, startIndex, endIndex);
    }

    /// <summary>
    /// Lets one instance be pointed at another list or range without allocating a new slice.
    /// </summary>
    public void Setup(IList<T> list, int startIndex, int endIndex)
    {
        this.list = list;
        this.startIndex = startIndex;
        this.endIndex = endIndex;
    }

    public void Add(T item)
    {
        throw new NotSupportedException();
    }


    public void Clear()
    {
        throw new NotSupportedException();
    }


    public bool Contains(T item)
    {
        return (IndexOf(item) !=- 1);
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
        for (var i = 0; i<Count; i++)
        {
            array[arrayIndex + i] = list[startIndex + i];
        }
    }


    public IEnumerator<T> GetEnumerator()
    {
        for (var i = startIndex; i < endIndex; i++)
        {
            yield return list[i];
        }
    }

    public int IndexOf(T item)
    {
        for (var i = startIndex; i < endIndex; i++)
        {
            // Returns the position inside the slice: with startIndex 2, a match at list index 4
            // gives 2.
            if(list[i].Equals(item)) { return (i - startIndex); }
        }
        return -1;
    }


    public void Insert(int index, T item)
    {
        throw new NotSupportedException();
    }


    public bool Remove(T item)
    {
        var index = IndexOf(item);
        if(index != -1) { RemoveAt(index); return true; }
        return false;
    }


    public void RemoveAt(int index)
    {
        // Removing from the underlying list shifts later elements left, so endIndex drops by one
        // to keep covering the same remaining elements.
        list.RemoveAt(startIndex + index);
        endIndex--;
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        for (var i = startIndex; i < endIndex; i++)
        {
            yield return list[i];
        }
    }
}
