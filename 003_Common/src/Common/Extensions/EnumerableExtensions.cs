using System;
using System.Collections.Generic;
using System.Linq;
namespace Common.Extensions
{

    /// <summary>
    /// Extension methods for <see cref="IEnumerable{T}"/>
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Returns distinct elements from a sequence by using the default equality comparer to compare values.
        /// </summary>
        /// <typeparam name="TSource">
        /// The type of the elements of source.
        /// </typeparam>
        /// <typeparam name="TKey">
        /// The type of the key to distinct on
        /// </typeparam>
        /// <param name="source">
        /// The sequence to remove duplicate elements from.
        /// </param>
        /// <param name="keySelector">
        /// The <see cref="Func{TSource,TResult}"/> to extract a distinct key from a sequence.
        /// </param>
        /// <returns>
        /// An <see cref="IEnumerable{T}"/> that contains distinct elements from the source sequence.
        /// </returns>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(
            this IEnumerable<TSource> source,
            Func<TSource, TKey> keySelector)
        {
            // The set is created when enumeration starts, so each enumeration begins with no keys
            // seen. The first element for each key wins and source order is kept.
            var seenKeys = new HashSet<TKey>();
            // For example, keying by length over "a", "bb", "c" yields "a", "bb". keySelector runs
            // once per element.
            foreach (var element in source.Where(element => seenKeys.Add(keySelector(element))))
            {
                yield return element;
            }
        }
    }
}
