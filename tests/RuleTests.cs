/*
 * Checks rules the cache jobs depend on: short keys refused and logged, null caching, the comma
 * rule for custom parameters, expiry of a list's memory copy, async list writes, and rank removal.
 * The first test swaps the static Serilog logger for a collecting sink.
 */
using RALVAVEX.Utility;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Xunit;

namespace RALVAVEX.Cache.Tests
{
    /// <summary>
    /// The rules and error paths that the jobs rest on.
    /// </summary>
    [Collection("redis")]
    public class RuleTests
    {
        /// <summary>
        /// Keeps every log event in memory; Emit locks the list because events may arrive from more
        /// than one thread.
        /// </summary>
        private class CollectingSink : ILogEventSink
        {
            public List<LogEvent> Events { get; } = new List<LogEvent>();

            public void Emit(LogEvent logEvent)
            {
                lock (Events) Events.Add(logEvent);
            }
        }

        private readonly RedisCacheManager _cache;
        private readonly CSRedisCache _redis;

        public RuleTests(RedisFixture fixture)
        {
            _cache = fixture.Cache;
            _redis = fixture.Redis;
        }

        [Fact]
        public async Task KeyOfFewerThanThreePartsIsRefusedAndLogged()
        {
            var sink = new CollectingSink();
            // Replaces the global logger so the cache's error logs land in the sink; CloseAndFlush
            // in the finally block resets it for later tests.
            Log.Logger = new LoggerConfiguration().WriteTo.Sink(sink).CreateLogger();
            try
            {
                // "Test:Short" has only two colon-separated parts, so writes and locks on it
                // throw.
                Assert.Throws<RALVAVEXException>(() => _cache.Set("Test:Short", 1, 10));
                await Assert.ThrowsAsync<RALVAVEXException>(() => _cache.SetAsync("Test:Short", 1, 10));
                Assert.Throws<RALVAVEXException>(() => _cache.GetDistributedLock("Test:Short", 5, () => 1));
                Assert.False(_cache.IsSet("Test:Short"));
            }
            finally
            {
                Log.CloseAndFlush();
            }
            var logged = sink.Events.Where(e => e.RenderMessage().Contains("Test:Short")).ToList();
            // The three refused calls must leave exactly two error events that name the key.
            Assert.Equal(2, logged.Count);
            Assert.All(logged, e =>
            {
                Assert.Equal(LogEventLevel.Error, e.Level);
                Assert.IsType<RALVAVEXException>(e.Exception);
                // Serilog renders scalar string properties with quotes, hence the escaped quotes.
                Assert.Equal("\"RALVAVEX.Infrastructure\"", e.Properties["ralvavexErrorType"].ToString());
                Assert.Equal("\"redis\"", e.Properties["ralvavexErrorCode"].ToString());
            });
        }

        [Fact]
        public void NullIsCachedUnlessIsInsertNullIsFalse()
        {
            _cache.Remove(new[] { "Test:Null:skipped", "Test:Null:stored" });
            // With isInsertNull false, Set reports success yet stores nothing.
            Assert.True(_cache.Set("Test:Null:skipped", null, 10, isInsertNull: false));
            Assert.False(_cache.IsSet("Test:Null:skipped"));
            // By default null is stored, so the key exists and reads back as null.
            Assert.True(_cache.Set("Test:Null:stored", null, 10));
            Assert.True(_cache.IsSet("Test:Null:stored"));
            Assert.Null(_cache.Get<Item>("Test:Null:stored"));
        }

        [Fact]
        public void CustomParameterMustStartWithComma()
        {
            var options = RedisFixture.NewOptions();
            options.CustomParameter = "idleTimeout=20000";
            Assert.Throws<RALVAVEXException>(() => new CSRedisCache(options, new RALVAVEXMemoryCache.RALVAVEXMemoryCache()));
        }

        [Fact]
        public async Task CachedListMemoryCopyEndsWithTheMarker()
        {
            // Three-second expiry with a memory copy; after four seconds the memory read must miss
            // too, and the loader then refills it.
            _cache.ZSetList("Test:Stale:a", new List<int> { 1, 2 }, TimeSpan.FromSeconds(3), openRAM: true);
            Assert.Equal(new[] { 1, 2 }, _cache.ZRangeList<int>("Test:Stale:a", true));
            await Task.Delay(4000);
            Assert.Null(_cache.ZRangeList<int>("Test:Stale:a", true));
            Assert.Equal(new[] { 3 }, _cache.ZRangeList("Test:Stale:a", () => new List<int> { 3 }, TimeSpan.FromMinutes(1), true));
        }

        [Fact]
        public async Task CachedListAsyncWriteDropsTheLocalCopyWithoutSubscription()
        {
            await _cache.ZSetListAsync("Test:Stale:b", new List<int> { 1, 2 }, TimeSpan.FromMinutes(1), true);
            Assert.Equal(new[] { 1, 2 }, await _cache.ZRangeListAsync<int>("Test:Stale:b", true));
            // The fixture does not subscribe, yet the second write must replace the local copy so
            // the next read sees 3,4 rather than 1,2.
            await _cache.ZSetListAsync("Test:Stale:b", new List<int> { 3, 4 }, TimeSpan.FromMinutes(1), true);
            Assert.Equal(new[] { 3, 4 }, await _cache.ZRangeListAsync<int>("Test:Stale:b", true));
        }

        [Fact]
        public async Task SortedZRemRangeByRankRemovesOnlyTheRange()
        {
            IOHLRedis redis = _redis;
            redis.KeyDelete("Test:Rank:a");
            redis.SortedSetAdd("Test:Rank:a", (1, "a"), (2, "b"), (3, "c"));
            // Rank range 0 to 0 removes only the lowest score, a, and returns 1.
            Assert.Equal(1, redis.SortedZRemRangeByRank("Test:Rank:a", 0, 0));
            Assert.Equal(new[] { "b", "c" }, redis.SortedSetRangeByRank<string>("Test:Rank:a"));
            redis.SortedSetAdd("Test:Rank:a", (1, "a"));
            // After re-adding a the set is a,b,c; ranks 1 to -1 remove b and c and return 2.
            Assert.Equal(2, await redis.SortedZRemRangeByRankAsync("Test:Rank:a", 1, -1));
            Assert.Equal(new[] { "a" }, redis.SortedSetRangeByRank<string>("Test:Rank:a"));
        }
    }
}
