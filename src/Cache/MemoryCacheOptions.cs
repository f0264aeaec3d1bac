namespace Jalvavik.Api.Core.Cache
{
    public class MemoryCacheOptions
    {
        public string? CacheName { get; set; }
        /// <summary>
        /// Any value of 0 or less turns off all expiry scanning.
        /// </summary>
        public int DataExpirationSeconds { get; set; } = -1;
    }
}
