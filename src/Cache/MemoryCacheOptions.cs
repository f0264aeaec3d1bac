namespace Jalvavik.Api.Core.Cache
{
    public class MemoryCacheOptions
    {
        public string? CacheName { get; set; }
        /// <summary>
        /// Any value of 0 or less turns off the cache-wide age; entries given their own expiry still expire.
        /// </summary>
        public int DataExpirationSeconds { get; set; } = -1;
    }
}
