// Stand-in for the maker's library Telvonex.Core: the sequence extensions, declared outside any namespace, as their callers
// use them without a using line.
using System;
using System.Collections.Generic;
using System.Linq;

public static class EnumerableExtensions
{
    public static bool Contains<T>(this IEnumerable<T> source, Func<T, bool> predicate)
    {
        return source.Any(predicate);
    }

    /// <summary>The items in order, each left out when <paramref name="equals"/> finds it equal to one before it.</summary>
    public static IEnumerable<T> Distinct<T>(this IEnumerable<T> source, Func<T, T, bool> equals)
    {
        var kept = new List<T>();
        foreach (var item in source)
        {
            if (!kept.Any(other => equals(other, item)))
            {
                kept.Add(item);
            }
        }

        return kept;
    }

    /// <summary>The item that remains when <paramref name="choose"/> picks one of each two in turn.</summary>
    public static T Min<T>(this IEnumerable<T> source, Func<T, T, T> choose)
    {
        return source.Aggregate(choose);
    }

    /// <summary>The index of the first item that matches, or -1.</summary>
    public static int IndexOf<T>(this IEnumerable<T> source, Func<T, bool> predicate)
    {
        var index = 0;
        foreach (var item in source)
        {
            if (predicate(item))
            {
                return index;
            }

            index++;
        }

        return -1;
    }
}
