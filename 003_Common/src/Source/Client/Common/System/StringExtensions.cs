using System;
using System.Diagnostics.CodeAnalysis;
using Telvonex.Core.Contracts;

namespace System
{
    /// <summary>
    ///     Provides a set of extension methods for the <see cref="String" /> class.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        ///     Indicates whether the specified string (<paramref name="other"/>) occurs within a sub string (<paramref name="source"/>).
        /// </summary>
        /// <param name="source">The string to use as the current instance.</param>
        /// <param name="other">The string to seek.</param>
        /// <param name="comparison">The comparison option.</param>
        /// <returns><c>true</c> if value occurs within this string, or if value is the empty string (""); otherwise, <c>false</c>.</returns>
        public static bool Contains(this String source, String other, StringComparison comparison)
        {
            // An empty other gives IndexOf 0 and so returns true. A null source throws on the
            // IndexOf call; a null other throws ArgumentNullException.
            return source.IndexOf(other, comparison) >= 0;
        }
    }
}
