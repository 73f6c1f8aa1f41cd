/*
 * Integration tests against the Redis server, each driving one cache job through the fixture's
 * shared RedisCacheManager and CSRedisCache, or through fresh instances where a test needs other
 * options. All tests share one server, database and key prefix, so most begin by removing their
 * keys or use names no other test writes. Work done on subscription threads is awaited with
 * Eventually instead of being checked at once.
 */
using Microsoft.Extensions.Caching.Memory;
using Xunit;

namespace RALVAVEX.Cache.Tests
{
    /// <summary>
    /// Plain object that round-trips through the cache; tests check its Id or Name after reading it
    /// back.
    /// </summary>
    public class Item
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// One test for each job of JOBS.md, through the classes as a caller wires them.
    /// </summary>
    [Collection("redis")]
    public class JobTests
    {
        private readonly RedisFixture _fixture;
        private readonly RedisCacheManager _cache;
        private readonly CSRedisCache _redis;

        /// <summary>
        /// xUnit passes the single fixture of the "redis" collection, so every test here shares its
        /// connection and memory cache.
        /// </summary>
        public JobTests(RedisFixture fixture)
        {
            _fixture = fixture;
            _cache = fixture.Cache;
            _redis = fixture.Redis;
        }

        /// <summary>
        /// Polls until the condition holds, for work done by the subscription threads.
        /// </summary>
        public static async Task<bool> Eventually(Func<bool> condition)
        {
            // Checks up to 100 times, 50 ms apart, about five seconds in all, then once more; that
            // last check is the result, so a condition met during the final delay still passes.
            for (var i = 0; i < 100 && !condition(); i++)
            {
                await Task.Delay(50);
            }
            return condition();
        }

        [Fact]
        public void Setup()
        {
            Assert.Equal(RedisFixture.Prefix, _redis.DefaultPrefix);
            var options = RedisFixture.NewOptions();
            // The custom parameter is appended to the connection settings; 20000 ms of idle
            // timeout shows up below as 20 seconds.
            options.CustomParameter = ",idleTimeout=20000";
            var redis = new CSRedisCache(options, _fixture.Memory);
            var policy = RedisHelper.Nodes.Values.Single().Policy;
            Assert.Equal(10, policy.PoolSize);
            Assert.Equal(TimeSpan.FromSeconds(20), policy.IdleTimeout);
            Assert.True(redis.Set("Test:Setup:a", 1));
            Assert.Equal(1, _redis.Get<int>("Test:Setup:a"));
        }

        [Fact]
        public async Task CacheAnObject()
        {
            // The manager's expiry is in minutes: 10 gives the 590 to 600 second TTL asserted
            // below.
            Assert.True(_cache.Set("Test:Object:a", new Item { Id = 1, Name = "a" }, 10));
            Assert.True(await _cache.SetAsync("Test:Object:b", new Item { Id = 2, Name = "b" }, int.MaxValue));
            Assert.Equal("a", _cache.Get<Item>("Test:Object:a").Name);
            Assert.Equal(2, (await _cache.GetAsync<Item>("Test:Object:b")).Id);
            Assert.InRange(_cache.Ttl("Test:Object:a"), 590, 600);
            // int.MaxValue minutes would not fit in seconds; the test expects the TTL to sit just
            // under 35791394 × 60 = 2147483640 seconds instead.
            Assert.InRange(_cache.Ttl("Test:Object:b"), 35791394L * 60 - 10, 35791394L * 60);
            _cache.Remove("Test:Object:a");
            Assert.False(_cache.IsSet("Test:Object:a"));
            Assert.True(_cache.IsSet("Test:Object:b"));
            _cache.Remove(new[] { "Test:Object:b" });
            Assert.False(_cache.IsSet("Test:Object:b"));
        }

        [Fact]
        public void InvalidateByParentKeyOrGroup()
        {
            // Removes the parent and group keys themselves so entries left by an earlier run
            // cannot affect this one.
            _cache.Remove(new[] { "Test:Parent", "Test:Grouped" });
            _cache.Set("Test:Parent:a", 1, 10, isStoredParentKey: true);
            _cache.Set("Test:Parent:b", 2, 10, isStoredParentKey: true);
            // This key does not start with its group name and is reached only through
            // keyStoredGroup.
            _cache.Set("Test:Other:c", 3, 10, keyStoredGroup: "Test:Grouped");
            _cache.RemoveByParentKey("Test:Parent");
            Assert.False(_cache.IsSet("Test:Parent:a"));
            Assert.False(_cache.IsSet("Test:Parent:b"));
            Assert.True(_cache.IsSet("Test:Other:c"));
            _cache.RemoveByParentKey("Test:Grouped");
            Assert.False(_cache.IsSet("Test:Other:c"));
        }

        [Fact]
        public async Task FindKeysByPattern()
        {
            _cache.Set("Test:Pattern:a", 1, 10);
            _cache.Set("Test:Pattern:b", 2, 10);
            // The pattern is matched against stored keys, so it must include the prefix, and the
            // keys come back with it.
            var keys = _cache.GetKeysByPattern(RedisFixture.Prefix + "Test:Pattern:*");
            Assert.Equal(new[] { RedisFixture.Prefix + "Test:Pattern:a", RedisFixture.Prefix + "Test:Pattern:b" }, keys.OrderBy(k => k));
            Assert.Equal(2, (await _cache.GetKeysByPatternAsync(RedisFixture.Prefix + "Test:Pattern:?")).Length);
            // The test expects this regular expression to match without regard to case:
            // "pattern:A$" matches the end of Test:Pattern:a but not Test:Pattern:b, so only a is
            // removed.
            _cache.RemoveByPattern("pattern:A$", new[] { "Test:Pattern:a", "Test:Pattern:b" });
            Assert.False(_cache.IsSet("Test:Pattern:a"));
            Assert.True(_cache.IsSet("Test:Pattern:b"));
        }

        [Fact]
        public async Task ReadThrough()
        {
            _cache.Remove(new[] { "Test:Read:a", "Test:Read:b", "Test:Read:c" });
            var calls = 0;
            // Counts loader calls so the test can show the second Get is served from the cache.
            Func<Item> acquire = () => new Item { Id = ++calls, Name = "a" };
            Assert.Equal(1, _cache.Get("Test:Read:a", acquire, 5).Id);
            Assert.Equal(1, _cache.Get("Test:Read:a", acquire, 5).Id);
            Assert.Equal(1, calls);
            // Five minutes of expiry reads back as 290 to 300 seconds.
            Assert.InRange(_cache.Ttl("Test:Read:a"), 290, 300);

            Assert.Equal("b", await _cache.GetAsync("Test:Read:b", () => Task.FromResult("b"), TimeSpan.FromMinutes(2)));
            // A hit returns the stored "b"; the loader and the 1-minute expiry are not used, so
            // the TTL stays near the 2 minutes set by the first call.
            Assert.Equal("b", await _cache.GetAsync("Test:Read:b", () => Task.FromResult("other"), 1));
            Assert.InRange(_cache.Ttl("Test:Read:b"), 110, 120);
            Assert.True(_cache.Set("Test:Read:c", "c", TimeSpan.FromMinutes(3)));
            // Writing again resets the expiry: the 4-minute write leaves 230 to 240 seconds.
            Assert.True(await _cache.SetAsync<string>("Test:Read:c", "c", TimeSpan.FromMinutes(4)));
            Assert.InRange(_cache.Ttl("Test:Read:c"), 230, 240);
            // The test expects a 20-second TimeSpan through the manager to leave a TTL of about 60
            // seconds.
            Assert.True(_cache.Set("Test:Read:c", "c", TimeSpan.FromSeconds(20)));
            Assert.InRange(_cache.Ttl("Test:Read:c"), 50, 60);

            _redis.KeyDelete("Test:Read:d");
            // CSRedisCache takes the TimeSpan as given: 30 seconds reads back as 25 to 30.
            Assert.Equal(7, _redis.Get("Test:Read:d", () => new Item { Id = 7 }, TimeSpan.FromSeconds(30)).Id);
            Assert.Equal(7, _redis.Get<Item>("Test:Read:d").Id);
            Assert.InRange(_redis.Ttl("Test:Read:d"), 25, 30);
            _redis.KeyDelete("Test:Read:e");
            Assert.Equal(9, (await _redis.GetAsync("Test:Read:e", () => Task.FromResult(new Item { Id = 9 }), TimeSpan.FromSeconds(30))).Id);
            Assert.Equal(9, (await _redis.GetAsync<Item>("Test:Read:e", () => Task.FromResult(new Item { Id = 10 }))).Id);
            // A value type misses as a missing key, not as its default; a stored 0 is a hit.
            _redis.KeyDelete("Test:Read:f");
            Assert.Equal(5, _redis.Get("Test:Read:f", () => 5, TimeSpan.FromSeconds(30)));
            Assert.Equal(5, _redis.Get<int>("Test:Read:f"));
            _redis.KeyDelete("Test:Read:f");
            Assert.Equal(6, await _redis.GetAsync("Test:Read:f", () => Task.FromResult(6)));
            _redis.Set("Test:Read:f", 0);
            Assert.Equal(0, _redis.Get("Test:Read:f", () => 5));
        }

        [Fact]
        public async Task SortedSets()
        {
            _cache.Remove(new[] { "Test:Sorted:a", "Test:Sorted:b" });
            _cache.ZAdd("Test:Sorted:a", "x", 3);
            _cache.ZAdd("Test:Sorted:a", "y", 1);
            _cache.ZAdd("Test:Sorted:a", "z", 2);
            // Members come back in ascending score order: y (1), z (2), x (3).
            Assert.Equal(new[] { "y", "z", "x" }, _cache.ZRange("Test:Sorted:a"));
            Assert.Equal(new[] { "y", "z" }, _cache.ZRangeByScore<string>("Test:Sorted:a", 1, 2));
            // Within scores 1 to 3 the order is y, z, x; skipping 1 and taking 1 leaves z.
            Assert.Equal(new[] { "z" }, _cache.ZRangeByScore<string>("Test:Sorted:a", 1, 3, 1, 1));
            _cache.ZRem("Test:Sorted:a", "z");
            Assert.Equal(new[] { "y", "x" }, _cache.ZRangeT<string>("Test:Sorted:a"));
            Assert.Equal(new[] { "y", "x" }, await _cache.ZRangeTAsync<string>("Test:Sorted:a", false));

            Assert.True(_redis.SortedSetAdd("Test:Sorted:b", (2.5, "b"), (1.5, "a")));
            Assert.True(_redis.SortedSetAdd("Test:Sorted:b", "c", 3));
            Assert.Equal(3, _redis.SortedSetZCard("Test:Sorted:b"));
            Assert.Equal(new[] { "a", "b", "c" }, _redis.SortedSetRangeByRank<string>("Test:Sorted:b"));
            // With no rank range the test expects a count of 1 and the whole key gone.
            Assert.Equal(1, await _redis.SortedZRemRangeByRankAsync("Test:Sorted:b"));
            Assert.False(_redis.KeyExists("Test:Sorted:b"));
        }

        [Fact]
        public async Task CachedListWithExpiryAndMemoryTier()
        {
            // Stored in Redis under the key plus ".ZSetList"; reading sorts the members ascending,
            // so 3,1,2 comes back as 1,2,3.
            _cache.ZSetList("Test:List:a", new List<int> { 3, 1, 2 }, TimeSpan.FromMinutes(1));
            Assert.Equal(new[] { 1, 2, 3 }, _cache.ZRangeList<int>("Test:List:a"));
            // Passing true reads through the memory tier, which keeps a copy for the reads below.
            Assert.Equal(new[] { 1, 2, 3 }, _cache.ZRangeList<int>("Test:List:a", true));
            Assert.InRange(_cache.Ttl("Test:List:a.ZSetList"), 50, 60);
            _redis.KeyDelete("Test:List:a.ZSetList");
            // With the Redis key deleted, the memory copy still answers a read with true, while a
            // read with false finds nothing and returns null.
            Assert.Equal(new[] { 1, 2, 3 }, _cache.ZRangeList<int>("Test:List:a", true));
            Assert.Null(_cache.ZRangeList<int>("Test:List:a"));
            Assert.False(_redis.KeyExists("Test:List:a"));

            _redis.KeyDelete("Test:List:b.ZSetList");
            var calls = 0;
            Func<List<int>> factory = () => { calls++; return new List<int> { 5, 6 }; };
            Assert.Equal(new[] { 5, 6 }, _cache.ZRangeList("Test:List:b", factory, TimeSpan.FromMinutes(1), true));
            Assert.Equal(new[] { 5, 6 }, _cache.ZRangeList("Test:List:b", factory, TimeSpan.FromMinutes(1), true));
            // The factory ran once; the second read was served from the cache.
            Assert.Equal(1, calls);

            await _cache.ZSetListAsync("Test:List:c", new List<int> { 8, 7 }, TimeSpan.FromMinutes(1), true);
            Assert.Equal(new[] { 7, 8 }, await _cache.ZRangeListAsync<int>("Test:List:c", true));
            _redis.KeyDelete("Test:List:d.ZSetList");
            Assert.Equal(new[] { 9 }, await _cache.ZRangeListAsync("Test:List:d", () => Task.FromResult(new List<int> { 9 }), TimeSpan.FromMinutes(1)));
            Assert.Equal(new[] { 9 }, await _cache.ZRangeListAsync<int>("Test:List:d", false));
        }

        [Fact]
        public async Task MemoryInvalidationAcrossProcesses()
        {
            // Two subscribed instances stand for two processes of the same program.
            var options = RedisFixture.NewOptions();
            // Each client built with this option subscribes for memory evictions; the fixture's
            // options leave it off.
            options.IsSubscribeRemoveMemoryCache = true;
            var first = new RALVAVEXMemoryCache.RALVAVEXMemoryCache();
            var second = new RALVAVEXMemoryCache.RALVAVEXMemoryCache();
            var firstRedis = new CSRedisCache(options, first);
            // This client is not kept, yet the test expects its subscription to evict from second.
            new CSRedisCache(options, second);
            first.Instance.Set("Test:Memory:a", 1);
            second.Instance.Set("Test:Memory:a", 1);
            _fixture.Memory.Instance.Set("Test:Memory:a", 1);
            // Deleting with openRAM from a subscribed client evicts the key from both subscribed
            // memory caches, but not from the fixture's cache, which never subscribed.
            firstRedis.KeyDelete("Test:Memory:a", openRAM: true);
            Assert.True(await Eventually(() => !first.Instance.TryGetValue("Test:Memory:a", out _) && !second.Instance.TryGetValue("Test:Memory:a", out _)));
            Assert.True(_fixture.Memory.Instance.TryGetValue("Test:Memory:a", out _));

            // Without the option only the local copy goes.
            second.Instance.Set("Test:Memory:b", 1);
            _fixture.Memory.Instance.Set("Test:Memory:b", 1);
            _redis.KeyDelete("Test:Memory:b", openRAM: true);
            // The caller's own memory copy is gone at once, with no waiting.
            Assert.False(_fixture.Memory.Instance.TryGetValue("Test:Memory:b", out _));
            await Task.Delay(300);
            // After 300 ms second still holds its copy: a client without the option publishes no
            // eviction.
            Assert.True(second.Instance.TryGetValue("Test:Memory:b", out _));
        }

        [Fact]
        public async Task DistributedLock()
        {
            // A free lock runs the function and returns its result.
            Assert.Equal(42, _cache.GetDistributedLock("Test:Lock:a", 5, () => 42));
            // The inner call asks for a lock the outer call still holds, gets none and returns
            // default 0; the outer call returns that 0.
            Assert.Equal(0, _cache.GetDistributedLock("Test:Lock:a", 5, () => _cache.GetDistributedLock("Test:Lock:a", 1, () => 42)));
            Assert.Equal(7, await _cache.GetDistributedLockAsync("Test:Lock:b", 5, () => Task.FromResult(7)));
            Assert.Equal(0, await _cache.GetDistributedLockAsync("Test:Lock:b", 20, () => _cache.GetDistributedLockAsync("Test:Lock:b", 1, () => Task.FromResult(7))));
        }

        [Fact]
        public async Task Hashes()
        {
            _cache.Remove(new[] { "Test:Hash:a", "Test:Hash:b", "Test:Hash:c" });
            // HSet with 2 and then HMSet with 3 leaves the 3-minute expiry: 170 to 180 seconds.
            Assert.True(_cache.HSet("Test:Hash:a", "f1", new Item { Id = 1 }, 2));
            Assert.True(_cache.HMSet("Test:Hash:a", new[] { new KeyValuePair<string, Item>("f2", new Item { Id = 2 }), new KeyValuePair<string, Item>("f3", new Item { Id = 3 }) }, 3));
            Assert.Equal(2, _cache.HGet<Item>("Test:Hash:a", "f2").Id);
            Assert.Equal(new[] { 1, 2, 3 }, _cache.HGetAll<Item>("Test:Hash:a").OrderBy(p => p.Key).Select(p => p.Value.Id));
            Assert.InRange(_cache.Ttl("Test:Hash:a"), 170, 180);
            Assert.True(await _cache.HSetAsync("Test:Hash:b", "f1", "x"));
            Assert.True(await _cache.HMSetAsync("Test:Hash:b", new[] { new KeyValuePair<string, string>("f2", "y") }));
            Assert.Equal("y", await _cache.HGetAsync<string>("Test:Hash:b", "f2"));
            Assert.Equal(2, (await _cache.HGetAllAsync<string>("Test:Hash:b")).Count);
            // No expiry was given, and the test expects about 60 seconds.
            Assert.InRange(_cache.Ttl("Test:Hash:b"), 50, 60);

            var calls = 0;
            // Only this first loader runs; the calls after it find the field or hash already
            // present, so calls stays 1.
            Assert.Equal("v", _cache.HGet("Test:Hash:c", "f", () => { calls++; return "v"; }));
            Assert.Equal("v", await _cache.HGetAsync("Test:Hash:c", "f", () => { calls++; return Task.FromResult("w"); }));
            Assert.Equal(new[] { "v" }, _cache.HGetAll("Test:Hash:c", () => { calls++; return new KeyValuePair<string, string>[0]; }));
            Assert.Equal(1, calls);
            // A field not yet in the existing hash is loaded and stored.
            Assert.Equal("u", _cache.HGet("Test:Hash:c", "g", () => "u"));
            Assert.Equal("u", _cache.HGet<string>("Test:Hash:c", "g"));
            Assert.Equal("t", await _cache.HGetAsync("Test:Hash:c", "h", () => Task.FromResult("t")));
            _cache.Remove("Test:Hash:c");
            // On a missing hash the loader's pairs are stored and their values returned in no set
            // order, hence the sort.
            Assert.Equal(new[] { "p", "q" }, (await _cache.HGetAllAsync("Test:Hash:c", () => Task.FromResult(new[] { new KeyValuePair<string, string>("a", "p"), new KeyValuePair<string, string>("b", "q") }))).OrderBy(v => v));
            Assert.Equal("q", _cache.HGet<string>("Test:Hash:c", "b"));
        }

        [Fact]
        public async Task CountersAndExpiry()
        {
            _cache.Remove("Test:Counter:a");
            // With no amount the counter goes up by 1 from a missing key.
            Assert.Equal(1, _cache.IncrBy("Test:Counter:a"));
            Assert.Equal(6, await _cache.IncrByAsync("Test:Counter:a", 5));
            // -1 is Redis's TTL for a key with no expiry; the increments set none.
            Assert.Equal(-1, _cache.Ttl("Test:Counter:a"));
            Assert.True(_cache.Expire("Test:Counter:a", TimeSpan.FromSeconds(30)));
            Assert.InRange(_cache.PTtl("Test:Counter:a"), 29000, 30000);
            Assert.True(await _cache.ExpireAsync("Test:Counter:a", TimeSpan.FromSeconds(60)));
            Assert.InRange(await _cache.TtlAsync("Test:Counter:a"), 59, 60);
            Assert.InRange(await _cache.PTtlAsync("Test:Counter:a"), 59000, 60000);
        }

        [Fact]
        public async Task ListMessaging()
        {
            var received = new System.Collections.Concurrent.ConcurrentQueue<string>();
            var first = new System.Collections.Concurrent.ConcurrentQueue<string>();
            var second = new System.Collections.Concurrent.ConcurrentQueue<string>();
            // A plain list subscriber gets each message once; each named broadcast subscriber gets
            // its own copy of every message.
            _cache.SubscribeList("Test:Messages:list", received.Enqueue);
            _cache.SubscribeListBroadcast("Test:Broadcast:list", "first", first.Enqueue);
            _cache.SubscribeListBroadcast("Test:Broadcast:list", "second", second.Enqueue);
            // Publish returns how many messages were pushed: two.
            Assert.Equal(2, _cache.Publish("Test:Messages:list", "m1", "m2"));
            _cache.Publish("Test:Broadcast:list", "b1", "b2");
            Assert.True(await Eventually(() => received.Count == 2 && first.Count == 2 && second.Count == 2));
            Assert.Equal(new[] { "m1", "m2" }, received.OrderBy(m => m));
            Assert.Equal(new[] { "b1", "b2" }, first.OrderBy(m => m));
            Assert.Equal(new[] { "b1", "b2" }, second.OrderBy(m => m));
        }

        [Fact]
        public async Task CachingOff()
        {
            // NullCache stores nothing: sets return false, reads return null, and each loader runs
            // on every call.
            ICacheManager cache = new NullCache();
            Assert.False(cache.Set("Test:Null:a", 1, 10));
            Assert.False(await cache.SetAsync("Test:Null:a", 1, 10));
            Assert.False(cache.IsSet("Test:Null:a"));
            Assert.Null(cache.Get<Item>("Test:Null:a"));
            var calls = 0;
            Assert.Equal("a", cache.Get("Test:Null:a", () => { calls++; return "a"; }));
            Assert.Equal("a", await cache.GetAsync("Test:Null:a", () => { calls++; return Task.FromResult("a"); }));
            Assert.Equal(42, cache.GetDistributedLock("Test:Null:a", 5, () => { calls++; return 42; }));
            Assert.Equal(7, await cache.GetDistributedLockAsync("Test:Null:a", 5, () => { calls++; return Task.FromResult(7); }));
            Assert.Equal(new[] { 1 }, cache.ZRangeList("Test:Null:a", () => { calls++; return new List<int> { 1 }; }, TimeSpan.FromMinutes(1)));
            Assert.Equal(new[] { 2 }, await cache.ZRangeListAsync("Test:Null:a", () => { calls++; return Task.FromResult(new List<int> { 2 }); }, TimeSpan.FromMinutes(1)));
            Assert.Null(await cache.ZRangeListAsync<int>("Test:Null:a", null, TimeSpan.FromMinutes(1)));
            // Six loaders, six calls; the null loader on the line above adds none and yields null.
            Assert.Equal(6, calls);
        }
    }
}
