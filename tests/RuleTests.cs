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
        private class CollectingSink : ILogEventSink
        {
            public List<LogEvent> Events { get; } = new List<LogEvent>();

            public void Emit(LogEvent logEvent)
            {
                lock (Events) Events.Add(logEvent);
            }
        }

        private readonly RedisCacheManager _cache;

        public RuleTests(RedisFixture fixture)
        {
            _cache = fixture.Cache;
        }

        [Fact]
        public async Task KeyOfFewerThanThreePartsIsRefusedAndLogged()
        {
            var sink = new CollectingSink();
            Log.Logger = new LoggerConfiguration().WriteTo.Sink(sink).CreateLogger();
            try
            {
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
            Assert.Equal(2, logged.Count);
            Assert.All(logged, e =>
            {
                Assert.Equal(LogEventLevel.Error, e.Level);
                Assert.IsType<RALVAVEXException>(e.Exception);
                Assert.Equal("\"RALVAVEX.Infrastructure\"", e.Properties["ralvavexErrorType"].ToString());
                Assert.Equal("\"redis\"", e.Properties["ralvavexErrorCode"].ToString());
            });
        }

        [Fact]
        public void NullIsCachedUnlessIsInsertNullIsFalse()
        {
            _cache.Remove(new[] { "Test:Null:skipped", "Test:Null:stored" });
            Assert.True(_cache.Set("Test:Null:skipped", null, 10, isInsertNull: false));
            Assert.False(_cache.IsSet("Test:Null:skipped"));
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
    }
}
