/*
 * Keyed cache of reference-type values with optional expiry, where reads and removals hand back an
 * entry wrapper whose Content is the stored value.
 */
using System.Diagnostics.CodeAnalysis;

namespace Jalvavik.Api.Core.Cache
{
    /// <summary>
    /// A memory cache of values by key, with expiry; see <see cref="ApiMemoryCache{TKey, TValue}"/>.
    /// </summary>
    public interface IApiMemoryCache<TKey, TValue> where TValue : class
    {
        void AddOrUpdate(TKey key, TValue value, TimeSpan expireAfter);
        void AddOrUpdate(TKey key, TValue value);
        /// <summary>
        /// AddOrRemove toggles: it adds an absent key and removes a present one, as CacheTests
        /// checks.
        /// </summary>
        void AddOrRemove(TKey key, TValue value, TimeSpan expireAfter);
        void AddOrRemove(TKey key, TValue value);
        bool TryRemove(TKey key, [NotNullWhen(true)] out ApiMemoryCacheEntry<TValue>? entry);
        bool TryGetValue(TKey key, [NotNullWhen(true)] out ApiMemoryCacheEntry<TValue>? entry);
        IEnumerable<KeyValuePair<TKey, ApiMemoryCacheEntry<TValue>>> GetAllEntries();
        /// <summary>
        /// The selecter overloads filter on the stored value, not on the key.
        /// </summary>
        IEnumerable<KeyValuePair<TKey, ApiMemoryCacheEntry<TValue>>> GetAllEntries(Func<TValue, bool> selecter);
        IEnumerable<TValue> GetAllValues();
        IEnumerable<TValue> GetAllValues(Func<TValue, bool> selecter);
        bool Remove(TKey key);
        void Remove(Func<TValue, bool> selecter);
    }
}
