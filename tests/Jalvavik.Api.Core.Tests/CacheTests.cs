/*
 * Tests of the memory cache, built either through dependency injection or directly by
 * MemoryCacheFactory: keyed or unkeyed registration, replacing, toggling and selective removal,
 * and expiry.
 */
using Jalvavik.Api.Core.Cache;
using Jalvavik.Api.Core.Cache.Factory;
using Jalvavik.Api.Core.Dependency;
using Microsoft.Extensions.DependencyInjection;

namespace Jalvavik.Api.Core.Tests;

public class CacheTests
{
    [Fact]
    public void RegisteredCachesAreKeyedByNameOrUnkeyed()
    {
        // A whitespace-only CacheName counts as none, so the int cache is registered unkeyed,
        // while the string cache is reachable only under "items".
        var services = new ServiceCollection()
            .AddApiMemoryCacheSupport<string, EchoItem>(options => options.CacheName = "items")
            .AddApiMemoryCacheSupport<int, EchoItem>(options => options.CacheName = "   ")
            .BuildServiceProvider();

        var named = services.GetRequiredKeyedService<IApiMemoryCache<string, EchoItem>>("items");
        named.AddOrUpdate("a", new EchoItem { Name = "first" });
        // AddOrUpdate replaces the value under an existing key, so "second" wins.
        named.AddOrUpdate("a", new EchoItem { Name = "second" });

        Assert.True(named.TryGetValue("a", out var entry));
        Assert.Equal("second", entry.Content.Name);
        // A second lookup returns the same instance, so the cache's state persists across
        // resolutions.
        Assert.Same(named, services.GetRequiredKeyedService<IApiMemoryCache<string, EchoItem>>("items"));
        Assert.NotNull(services.GetService<IApiMemoryCache<int, EchoItem>>());
        Assert.Null(services.GetService<IApiMemoryCache<string, EchoItem>>());
    }

    [Fact]
    public void AddOrRemoveTogglesAndRemoveTakesEveryMatch()
    {
        var cache = MemoryCacheFactory.Create<int, EchoItem>(new MemoryCacheOptions());
        cache.AddOrRemove(1, new EchoItem { Count = 1 });
        Assert.True(cache.TryGetValue(1, out _));
        // A second AddOrRemove with the same key removes the entry instead of updating it.
        cache.AddOrRemove(1, new EchoItem { Count = 1 });
        Assert.False(cache.TryGetValue(1, out _));

        for (var i = 0; i < 4; i++)
            cache.AddOrUpdate(i, new EchoItem { Count = i });
        // Keys 0 to 3 hold counts 0 to 3; the selecter keeps counts 1 and 3, and Order removes any
        // dependence on the cache's enumeration order.
        Assert.Equal([1, 3], cache.GetAllValues(item => item.Count % 2 == 1).Select(item => item.Count).Order());

        cache.Remove(item => item.Count % 2 == 1);
        Assert.Equal([0, 2], cache.GetAllEntries().Select(entry => entry.Key).Order());
        Assert.True(cache.TryRemove(0, out var removed));
        Assert.Equal(0, removed.Content.Count);
        Assert.True(cache.Remove(2));
        Assert.Empty(cache.GetAllValues());
    }

    [Fact]
    public void ExpiredEntriesGoAtTheNextScan()
    {
        var cache = MemoryCacheFactory.Create<string, EchoItem>(new MemoryCacheOptions { DataExpirationSeconds = 1 });
        cache.AddOrUpdate("short", new EchoItem(), TimeSpan.Zero);
        cache.AddOrUpdate("long", new EchoItem(), TimeSpan.FromHours(1));
        // The zero-lifetime entry is still found at once; after 1200 ms, past the one-second
        // DataExpirationSeconds, it is gone while the hour-long one stays.
        Assert.True(cache.TryGetValue("short", out _));

        Thread.Sleep(1200);

        Assert.False(cache.TryGetValue("short", out _));
        Assert.True(cache.TryGetValue("long", out _));

        // With default options a read already misses an expired entry after 20 ms.
        var unscanned = MemoryCacheFactory.Create<string, EchoItem>(new MemoryCacheOptions());
        unscanned.AddOrUpdate("short", new EchoItem(), TimeSpan.Zero);
        Thread.Sleep(20);
        Assert.False(unscanned.TryGetValue("short", out _));
    }
}
