using Microsoft.Extensions.Options;

namespace Jalvavik.Api.Core.Cache.Factory
{
    public static class MemoryCacheFactory
    {
        /// <summary>
        /// Creates the specified memory cache.
        /// </summary>
        /// <typeparam name="TKey">The type of the key.</typeparam>
        /// <typeparam name="TValue">The type of the value.</typeparam>
        /// <param name="options">The cache options.</param>
        /// <returns>A new memory cache.</returns>
        public static IApiMemoryCache<TKey, TValue> Create<TKey, TValue>(MemoryCacheOptions options) where TValue : class
        {
            // The options instance is wrapped rather than copied, so later changes to it affect
            // this cache; each call returns a separate cache.
            return new ApiMemoryCache<TKey, TValue>(Options.Create(options));
        }
    }
}
