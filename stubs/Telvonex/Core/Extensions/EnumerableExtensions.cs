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
}
