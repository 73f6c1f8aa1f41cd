/*
 * Declares RedisCacheOptions, which extends the base connection settings with a database number,
 * pool size (default 50), custom key and parameter strings, and a flag for how in-memory entries
 * are evicted. Also declares ServerEndPoint, a host and port pair.
 */
using CSRedis;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using RedLockNet;
using RedLockNet.SERedis;
using RedLockNet.SERedis.Configuration;
using StackExchange.Redis;

namespace RALVAVEX.Cache.Redis
{
    public class RedisCacheOptions : BaseRedisOptions
    {
        public int Database { get; set; }
        public int PoolSize { get; set; } = 50;
        public string DefaultCustomKey {  get; set; }
        public string CustomParameter { get; set; }
        /// <summary>
        /// When true, RedisCacheManager pushes a changed list key onto the Redis list named
        /// CSRedisCache.SubscribeRemoveMemoryCacheKey instead of removing the local memory entry
        /// itself.
        /// </summary>
        public bool IsSubscribeRemoveMemoryCache { get; set;}
    }

    public class ServerEndPoint
    {
        public ServerEndPoint()
        {

        }
        /// <summary>
        /// Blank hosts are logged and rejected here, but the parameterless constructor with setters
        /// performs no check.
        /// </summary>
        public ServerEndPoint(string host, int port)
        {
            ArgumentCheck.NotNullOrWhiteSpace(host, nameof(host));

            Host = host;
            Port = port;
        }

        public int Port { get; set; }
        public string Host { get; set; }
    }

}
