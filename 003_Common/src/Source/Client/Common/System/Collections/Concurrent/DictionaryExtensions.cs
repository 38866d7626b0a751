namespace System.Collections.Concurrent
{
    /// <summary>
    /// Provides a set of static (Shared in Visual Basic) methods for the <see cref="ConcurrentDictionary{TKey,TValue}"/> class.
    /// </summary>
    public static class DictionaryExtensions
    {
        /// <summary>
        ///     Adds a key/value pair to the <see cref="ConcurrentDictionary{TKey,TValue}"/> if the key does not already exist, or updates a key/value pair
        ///     in the <see cref="ConcurrentDictionary{TKey,TValue}"/> if the key already exists.
        /// </summary>
        /// <param name="dictionary">the dictionary.</param>
        /// <param name="key">The key to be added or whose value should be updated</param>
        /// <param name="value">The value to be added for an absent key.</param>
        /// <typeparam name="TKey">The type of the keys in the dictionary.</typeparam>
        /// <typeparam name="TValue">The type of the values in the dictionary.</typeparam>
        public static void AddOrUpdate<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            // The update delegate ignores the existing value and returns the new one, so an
            // existing key is always overwritten; the added and updated values are the same value.
            dictionary.AddOrUpdate(key, value, (k, v) => value);
        }
    }
}
