using Microsoft.Extensions.Options;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;

namespace Jalvavik.Api.Core.Cache
{
    /// <summary>
    /// Class ApiMemoryCache.
    /// Implements the <see cref="Jalvavik.Api.Core.Cache.IApiMemoryCache{TKey, TValue}" />
    /// </summary>
    /// <typeparam name="TKey">The type of the t key.</typeparam>
    /// <typeparam name="TValue">The type of the t value.</typeparam>
    /// <seealso cref="Jalvavik.Api.Core.Cache.IApiMemoryCache{TKey, TValue}" />
    public class ApiMemoryCache<TKey, TValue> : IApiMemoryCache<TKey, TValue> where TValue : class
    {
        private readonly MemoryCacheOptions _options;
        private readonly ConcurrentDictionary<TKey, ApiMemoryCacheEntry<TValue>> _cache
            = new ConcurrentDictionary<TKey, ApiMemoryCacheEntry<TValue>>();

        /// <summary>
        /// Expiry is checked lazily: stale entries are removed only when an operation runs after
        /// the scan interval has passed.
        /// </summary>
        private DateTime _lastScanPass = DateTime.Now;

        /// <summary>
        /// Initializes a new instance of the <see cref="ApiMemoryCache{TKey, TValue}"/> class.
        /// </summary>
        /// <param name="options">The cache options.</param>
        public ApiMemoryCache(IOptions<MemoryCacheOptions> options)
        {
            _options = options.Value;
        }

        private void AddOrUpdate(TKey key, ApiMemoryCacheEntry<TValue> entry)
        {
            // The new entry always replaces the old one, and its creation time is reset, so an
            // update restarts its lifetime.
            _cache.AddOrUpdate(key, entry, (k, oldValue) =>
            {
                return entry;
            });

            CheckDataValidity();
        }

        /// <summary>
        /// This acts as a toggle: if the key is present the entry is removed and the new value is
        /// discarded; if it is absent the value is added.
        /// </summary>
        private void AddOrRemove(TKey key, ApiMemoryCacheEntry<TValue> entry)
        {
            // The check and the following add or remove are not atomic, so concurrent callers on
            // the same key may race.
            var exists = _cache.TryGetValue(key, out var _);
            if (exists)
            {
                Remove(key);
                return;
            }

            AddOrUpdate(key, entry);
        }

        /// <summary>
        /// Adds the or update a value into the the specified key. If the value already exists, the value will be overwritten.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <param name="expireAfter">Value expries after the duration specified.</param>
        public void AddOrUpdate(TKey key, TValue value, TimeSpan expireAfter)
        {
            AddOrUpdate(key, new ApiMemoryCacheEntry<TValue>(value, DateTime.Now, expireAfter));
        }

        /// <summary>
        /// Adds the or update.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void AddOrUpdate(TKey key, TValue value)
        {
            // A default TimeSpan? is null, so the entry falls back to the cache-wide
            // DataExpirationSeconds.
            AddOrUpdate(key, new ApiMemoryCacheEntry<TValue>(value, DateTime.Now, default));
        }

        /// <summary>
        /// Adds the or remove the entry identified by the specified key. If the value already exists, the value will be removed from the cache.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void AddOrRemove(TKey key, TValue value, TimeSpan expireAfter)
        {
            AddOrRemove(key, new ApiMemoryCacheEntry<TValue>(value, DateTime.Now, expireAfter));
        }

        /// <summary>
        /// Adds the or remove.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void AddOrRemove(TKey key, TValue value)
        {
            AddOrRemove(key, new ApiMemoryCacheEntry<TValue>(value, DateTime.Now, default));
        }

        /// <summary>
        /// Tries the remove.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="entry">The entry.</param>
        /// <returns>System.Boolean.</returns>
        public bool TryRemove(TKey key, [NotNullWhen(true)] out ApiMemoryCacheEntry<TValue>? entry)
        {
            CheckDataValidity();
            return _cache.TryRemove(key, out entry);
        }

        /// <summary>
        /// Tries the get value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="entry">The entry.</param>
        /// <returns>System.Boolean.</returns>
        public bool TryGetValue(TKey key, [NotNullWhen(true)] out ApiMemoryCacheEntry<TValue>? entry)
        {
            CheckDataValidity();
            return _cache.TryGetValue(key, out entry);
        }

        /// <summary>
        /// Gets the all entries.
        /// </summary>
        /// <returns>A collection of type <see cref="KeyValuePair{TKey, TValue}" />.</returns>
        public IEnumerable<KeyValuePair<TKey, ApiMemoryCacheEntry<TValue>>> GetAllEntries()
        {
            CheckDataValidity();
            return _cache.ToArray();
        }

        /// <summary>
        /// Gets the all entries.
        /// </summary>
        /// <param name="selecter">The selecter.</param>
        /// <returns>A collection of <see cref="KeyValuePair{TKey, TValue}" />.</returns>
        public IEnumerable<KeyValuePair<TKey, ApiMemoryCacheEntry<TValue>>> GetAllEntries(Func<TValue, bool> selecter)
        {
            CheckDataValidity();
            // The filter runs on the live dictionary; ToList takes a snapshot so callers do not
            // see later changes.
            return _cache.Where((x) => selecter(x.Value.Content)).ToList();
        }

        /// <summary>
        /// Gets all values.
        /// </summary>
        /// <returns>A collection of type<see cref="TValue"/>.</returns>
        public IEnumerable<TValue> GetAllValues()
        {
            CheckDataValidity();
            return _cache.ToArray().Select(x => x.Value.Content).ToList();
        }

        /// <summary>
        /// Gets all values.
        /// </summary>
        /// <param name="selecter">The selecter.</param>
        /// <returns>A collection of type <see cref="TValue"/>.</returns>
        public IEnumerable<TValue> GetAllValues(Func<TValue, bool> selecter)
        {
            CheckDataValidity();
            return _cache.Where((x) => selecter(x.Value.Content)).Select(x => x.Value.Content).ToList();
        }

        /// <summary>
        /// Removes from cache with the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        public bool Remove(TKey key)
        {
            CheckDataValidity();
            return _cache.Remove(key, out var _);
        }

        /// <summary>
        /// Removes any item that meets the criteria.
        /// </summary>
        /// <param name="selecter">The selecter.</param>
        public void Remove(Func<TValue, bool> selecter)
        {
            CheckDataValidity();
            // Matches are copied into a list before removal so the dictionary is not changed while
            // it is being enumerated.
            foreach (var element in _cache.Where((x) => selecter(x.Value.Content)).ToList())
            {
                _cache.Remove(element.Key, out var _);
            }
        }
        
        /// <summary>
        /// Scans run at most once every DataExpirationSeconds; with 0 or less, the default -1
        /// included, they run at every operation and only entries given their own ExpireAfter expire.
        /// </summary>
        private void CheckDataValidity()
        {
            if (!_cache.IsEmpty)
            {
                var diff = DateTime.Now - _lastScanPass;
                // With DataExpirationSeconds 60, an entry that expires after 10 seconds can
                // survive for up to about 60 seconds, until the next scan.
                if (diff.TotalSeconds > _options.DataExpirationSeconds)
                {
                    // _lastScanPass is not synchronized, so two threads may both run a scan;
                    // removing an entry twice has no effect.
                    _lastScanPass = DateTime.Now;

                    var elements = _cache.ToArray();
                    foreach (var element in elements)
                    {
                        var age = (DateTime.Now - element.Value.CreateAt).TotalSeconds;
                        // An entry's own ExpireAfter takes priority over the cache-wide age; a
                        // zero ExpireAfter expires the entry on the first scan.
                        if (element.Value.ExpireAfter != null)
                        {
                            var valueIsExpired = age > element.Value.ExpireAfter.Value.TotalSeconds;
                            if (valueIsExpired)
                            {
                                //Too old
                                _cache.Remove(element.Key, out var _);
                            }
                        }
                        else if (_options.DataExpirationSeconds > 0 && age > _options.DataExpirationSeconds)
                        {
                            //Too old
                            _cache.Remove(element.Key, out var _);
                        }
                    }
                }
            }
        }
    }
}
