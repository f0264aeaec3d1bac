/*
 * Holds one cached value with the time it was stored and an optional lifetime, both of which
 * ApiMemoryCache checks in its expiry scans.
 */
namespace Jalvavik.Api.Core.Cache
{
    public class ApiMemoryCacheEntry<TValue> where TValue : class
    {
        public ApiMemoryCacheEntry() { }
        public ApiMemoryCacheEntry(TValue content, DateTime createAt, TimeSpan? expireAfter)
        {
            Content = content;
            CreateAt = createAt;
            ExpireAfter = expireAfter;
        }

        public TValue Content { get; set; }
        public TimeSpan? ExpireAfter { get; set; }
        public DateTime CreateAt { get; set; }
    }
}
