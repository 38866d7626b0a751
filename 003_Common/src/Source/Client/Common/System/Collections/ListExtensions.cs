using System.Collections.Generic;

namespace System.Collections
{
    /// <summary>
    /// Provides a set of extension methods for the <see cref="IList{T}"/> class.
    /// </summary>
    public static class ListExtensions
    {
        /// <summary> Adds an tom to the source list based on a value. </summary>
        /// <typeparam name="TSource">The type of the source list.</typeparam>
        /// <typeparam name="TValue">The type of the value.</typeparam>
        /// <param name="source">The source.</param>
        /// <param name="item">The item to add.</param>
        /// <param name="selector">A function to extract a value from the list.</param>
        public static void AddSorted<TSource, TValue>(this IList<TSource> source, TSource item, Func<TSource, TValue> selector) where TValue : IComparable<TValue>
        {
            for (var i = 0; i < source.Count; i++)
            {
                // Inserts before the first element whose key is greater than or equal to the
                // item's key, so a new item goes ahead of equal keys. The list stays sorted only
                // if it already was.
                if (selector(source[i]).CompareTo(selector(item)) >= 0)
                {
                    source.Insert(i, item);
                    return;
                }
            }

            // Reached for an empty list or when every key is smaller, so the item goes last.
            source.Add(item);
        }
    }
}
