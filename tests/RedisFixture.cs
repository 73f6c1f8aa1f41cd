using RALVAVEX.Cache.Redis;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RALVAVEX.Cache.Tests
{
    /// <summary>
    /// One CSRedisCache per test run (RedisHelper is static), wired as a caller wires it, against
    /// the Redis server on 127.0.0.1:6379 under a key prefix of its own.
    /// </summary>
    public class RedisFixture
    {
        public const string Prefix = "RALVAVEXTest:";

        public RedisCacheOptions Options { get; } = NewOptions();
        public RALVAVEXMemoryCache.RALVAVEXMemoryCache Memory { get; } = new RALVAVEXMemoryCache.RALVAVEXMemoryCache();
        public CSRedisCache Redis { get; }
        public RedisCacheManager Cache { get; }

        public RedisFixture()
        {
            Redis = new CSRedisCache(Options, Memory);
            Cache = new RedisCacheManager(Redis, Memory, Options);
        }

        public static RedisCacheOptions NewOptions()
        {
            var options = new RedisCacheOptions { DefaultCustomKey = Prefix, Database = 2, PoolSize = 4 };
            options.Endpoints.Add(new ServerEndPoint("127.0.0.1", 6379));
            return options;
        }
    }

    [CollectionDefinition("redis")]
    public class RedisCollection : ICollectionFixture<RedisFixture>
    {
    }
}
