using System;

namespace Common.System
{
    /// <summary>
    /// Provides a set of static methods for comparing values.
    /// </summary>
    public static class Compare
    {
        /// <summary>
        /// Finds the greater value.
        /// </summary>
        /// <param name="first">The first value to compare.</param>
        /// <param name="second">The second value to compare.</param>
        /// <typeparam name="T">The data type.</typeparam>
        /// <returns>The greater value.</returns>
        public static T Max<T>(T first, T second) where T : IComparable<T>
        {
            // On a tie this returns second, so for equal values the second argument wins. A null
            // first argument throws when CompareTo is called on it.
            if (first.CompareTo(second) <= 0)
            {
                return second;
            }

            return first;
        }

        /// <summary>
        /// Finds the less value.
        /// </summary>
        /// <param name="first">The first value to compare.</param>
        /// <param name="second">The second value to compare.</param>
        /// <typeparam name="T">The data type.</typeparam>
        /// <returns>The less value.</returns>
        public static T Min<T>(T first, T second) where T : IComparable<T>
        {
            // Ties also return second here: Min(a, b) with a equal to b returns b.
            if (first.CompareTo(second) >= 0)
            {
                return second;
            }

            return first;
        }
    }
}
