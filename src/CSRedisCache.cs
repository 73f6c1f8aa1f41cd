/*
 * Wraps a CSRedis client as a Redis-backed cache offering plain values, sorted sets, hashes, TTLs,
 * counters and distributed locks, all through the static RedisHelper that the constructor
 * initializes with the client it builds. The constructor must therefore run before any member is
 * used. The constructor also builds a connection string per configured endpoint and, when
 * IsSubscribeRemoveMemoryCache is set, subscribes to a list broadcast whose messages name local
 * memory-cache keys to remove. KeyDelete and SortedZRemRangeByRank with openRAM either push the
 * key onto that broadcast list or remove it from the local memory cache directly. The synchronous
 * lock uses RedisHelper.Lock, while the async lock uses a RedLock factory over a
 * StackExchange.Redis multiplexer that is created lazily once per process.
 */
using CSRedis;
using Microsoft.Extensions.Caching.Memory;
using RALVAVEX.Cache.RALVAVEXMemoryCache;
using RALVAVEX.Cache.Redis;
using RALVAVEX.Utility;
using RedLockNet.SERedis;
using RedLockNet.SERedis.Configuration;
using StackExchange.Redis;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace RALVAVEX.Cache
{
    /// <summary>
    /// Redis命中率：redis-cli info | findstr 'hit'
    /// </summary>
    public class CSRedisCache : IOHLRedis
    {
        /// <summary>
        /// Kept after construction because the delete methods check IsSubscribeRemoveMemoryCache on
        /// it and CreateConnectionMultiplexer reads its endpoints, password and SSL settings.
        /// </summary>
        private readonly RedisCacheOptions _options;
        /// <summary>
        /// Owned by this instance and released in Dispose; the same client is handed to
        /// RedisHelper, so disposing it affects every RedisHelper call.
        /// </summary>
        readonly CSRedisClient client;
        /// <summary>
        /// The local in-process cache whose entries are removed by broadcast messages or by the
        /// openRAM delete paths.
        /// </summary>
        private readonly IMemoryCache _memoryCache;

        #region 参考：
        /// 服务端消息推送（列表广播），一处推送，处处订阅
        /// 在本项目中配置了IsSubscribeRemoveMemoryCache时,订阅通道是 Cache:CSRedisCache:Subscribe:RemoveMemoryCache:{入口程序集名}，收到的消息值（如：test1）将视作本地内存缓存的键，进行删除

        public static string SubscribeRemoveMemoryCacheKey => "Cache:CSRedisCache:Subscribe:RemoveMemoryCache:" + Assembly.GetEntryAssembly().GetName().Name;


        #endregion
        /// <summary>
        /// Any exception here, including the CustomParameter format check, is logged and rethrown,
        /// so a misconfigured instance is never returned.
        /// </summary>
        public CSRedisCache(RedisCacheOptions options, RALVAVEXMemoryCache.RALVAVEXMemoryCache ralvavexMemoryCache)
        {
            try
            {
                _options = options;
                _memoryCache = ralvavexMemoryCache.Instance;

                var ConnectionStrings = new List<string>();
                var password = options.Password;
                var dafaultDB = options.Database;
                var ssl = options.IsSsl;
                var prefix = options.DefaultCustomKey;
                // Fixed buffer size passed into every connection string; it does not come from the
                // options.
                var writeBuffer = 1024000; //上限值：1024 * 1024 * 1024 * 2
                // Pool size has a floor of 10: a configured 5 becomes 10, while 20 stays 20.
                var poolsize = options.PoolSize < 10 ? 10 : options.PoolSize;
                var customParamter = options.CustomParameter;
                // CustomParameter is appended verbatim after prefix, so it must start with a comma
                // to form separate options; an empty value adds nothing.
                if (!options.CustomParameter.IsEmpty() && !options.CustomParameter.StartsWith(","))
                {
                    throw new RALVAVEXException("RedisCacheOptions CustomParameter格式有误,必须以逗号(,)开头");
                }
                // Endpoints with a blank host or a port of zero or less are skipped without error;
                // if all are skipped, the client gets an empty connection list.
                foreach (var item in options.Endpoints)
                {
                    var host = item.Host;
                    var port = item.Port;
                    if (!string.IsNullOrWhiteSpace(host) && port > 0)
                        ConnectionStrings.Add($"{host}:{port},password={password},defaultDatabase={dafaultDB},poolsize={poolsize},ssl={ssl},writeBuffer={writeBuffer},prefix={prefix}{customParamter}");

                }

                // Each entry in the array is one complete connection string for one host:port
                // pair.
                client = new CSRedisClient(null, ConnectionStrings.ToArray());

                // From here on, every member goes through the static RedisHelper, which is bound
                // to this client.
                RedisHelper.Initialization(client);

                if (options.IsSubscribeRemoveMemoryCache)
                {
                    // A new GUID per constructed instance gives this subscriber its own id on the
                    // broadcast list; each message value is treated as a memory-cache key.
                    RedisHelper.SubscribeListBroadcast(SubscribeRemoveMemoryCacheKey, Guid.NewGuid().ToString("N"), msg =>
                    {
                        // Empty messages are ignored, so no removal is attempted for them.
                        if (string.IsNullOrEmpty(msg)) return;

                        // The existence check means a message for a key not cached locally does
                        // nothing.
                        if (_memoryCache.TryGetValue(msg, out object _))
                        {
                            _memoryCache.Remove(msg);
                        }
                    });
                    // The broadcast list key gets a five-hour expiry at construction time.
                    RedisHelper.Expire(SubscribeRemoveMemoryCacheKey, TimeSpan.FromHours(5));
                }
            }
            catch (Exception ex)
            {
                // Logged with the exception message, then rethrown with the original stack trace.
                RALVAVEXRedisExceptionLog.LogError(ex, ex.Message);
                throw;
            }
        }



        /// <summary>
        /// Static, so one factory and one multiplexer are shared by all instances; the first
        /// calls create it under a lock, so only one is made.
        /// </summary>
        static RedLockFactory? _redlockFactory;
        static readonly object _redlockFactoryLock = new object();
        /// <summary>
        /// Double-checked locking: the unlocked read returns quickly once the factory exists, and
        /// the second check inside the lock stops two first callers from each building a factory.
        /// </summary>
        RedLockFactory GetDistributedLock()
        {
            if (_redlockFactory != null)
            {
                return _redlockFactory;
            }
            lock (_redlockFactoryLock)
            {
                if (_redlockFactory == null)
                    _redlockFactory = RedLockFactory.Create(new List<RedLockMultiplexer>
                     {
                         CreateConnectionMultiplexer()
                     }, null);
            }
            return _redlockFactory;
        }

        /// <summary>
        /// Builds a StackExchange.Redis connection from the same options as the CSRedis client; it
        /// is used only for the RedLock factory.
        /// </summary>
        ConnectionMultiplexer CreateConnectionMultiplexer()
        {
            // AbortOnConnectFail = false lets Connect return even when no server is reachable yet,
            // leaving the multiplexer to keep retrying in the background.
            var configurationOptions = new ConfigurationOptions
            {
                ConnectTimeout = _options.ConnectionTimeout,
                Password = _options.Password,
                Ssl = _options.IsSsl,
                SslHost = _options.SslHost,
                AbortOnConnectFail = false
            };

            // Unlike the constructor, endpoints are not filtered here, so blank hosts or zero
            // ports are passed on as given.
            foreach (var serverEndPoint in _options.Endpoints)
            {
                configurationOptions.EndPoints.Add(serverEndPoint.Host, serverEndPoint.Port);
            }

            // The options are serialized to a configuration string and parsed again by Connect.
            return ConnectionMultiplexer.Connect(configurationOptions.ToString());
        }

        /// <summary>
        /// Disposes only the CSRedis client; the static RedLock factory is not touched.
        /// </summary>
        public void Dispose()
        {
            if (client != null)
                client.Dispose();
        }

        /// <summary>
        /// The prefix set in the connection strings, which CSRedis prepends to keys.
        /// </summary>
        public string DefaultPrefix => RedisHelper.Prefix;
        /// <summary>
        /// Read-through get: on a miss, calls factory, stores a non-null result with Set, and
        /// returns it; a miss without a factory, or with a null result, returns default(T) and
        /// stores nothing.
        /// </summary>
        public T Get<T>(string key, Func<T> factory = null, TimeSpan? expiration = null)
        {
            try
            {
                var data = RedisHelper.Get<T>(key);
                // Because && binds tighter than ||, a null value is always a miss, while a
                // non-null default (such as 0 for int) is a miss only when the key is absent; so a
                // stored 0 with an existing key is returned as a hit.
                if (data is null || EqualityComparer<T>.Default.Equals(data, default) && !KeyExists(key)) //缓存未命中
                {
                    if (factory != null)
                    {
                        var newData = factory();
                        // A null factory result is not cached, so the factory runs again on the
                        // next call.
                        if (newData != null)
                        {
                            Set(key, newData, expiration);
                            return newData;
                        }

                    }
                    return default(T);
                }
                else
                {
                    return data;
                }
            }
            catch (Exception ex)
            {
                RALVAVEXRedisExceptionLog.LogError(ex, "redisKey:" + key + "，Error:" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Async form of Get with the same miss rule, checking existence with ExistsAsync and
        /// storing through SetAsync.
        /// </summary>
        public async Task<T> GetAsync<T>(string key, Func<Task<T>> factory = null, TimeSpan? expiration = null)
        {
            try
            {
                var data = await RedisHelper.GetAsync<T>(key);
                if (data is null || EqualityComparer<T>.Default.Equals(data, default) && !await RedisHelper.ExistsAsync(key)) //缓存未命中
                {
                    if (factory != null)
                    {
                        var newData = await factory();
                        if (newData != null)
                        {
                            await SetAsync(key, newData, expiration);
                            return newData;
                        }
                    }
                    return default(T);
                }
                else
                {
                    return data;
                }
            }
            catch (Exception ex)
            {
                RALVAVEXRedisExceptionLog.LogError(ex, "redisKey:" + key + "，Error:" + ex.Message);
                throw;
            }
        }
        /// <summary>
        /// The returned value reflects only the Redis delete; the local cache step runs after it
        /// whether or not the key existed in Redis.
        /// </summary>
        public bool KeyDelete(string key, bool openRAM = false)
        {
            var result = RedisHelper.Del(key) > 0;
            if (openRAM)
            {
                if (_options.IsSubscribeRemoveMemoryCache)
                {
                    // With subscription on, the key goes to the broadcast list, so every
                    // subscribed instance, this one included, removes it from its memory cache.
                    RedisHelper.LPush(SubscribeRemoveMemoryCacheKey, key);
                }
                else
                {
                    if (_memoryCache.TryGetValue(key, out object _))
                    {
                        _memoryCache.Remove(key);
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Returns true if at least one of the keys was deleted.
        /// </summary>
        public bool KeyDelete(string[] keys)
        {
            return RedisHelper.Del(keys) > 0;
        }
        public bool KeyExists(string key)
        {
            return RedisHelper.Exists(key);
        }
        /// <summary>
        /// Runs a Redis KEYS scan with the given pattern.
        /// </summary>
        public string[] GetKeysByPattern(string pattern)
        {
            return RedisHelper.Keys(pattern);
        }
        public async Task<string[]> GetKeysByPatternAsync(string pattern)
        {
            return await RedisHelper.KeysAsync(pattern);
        }
        public bool Set(string key, object obj, TimeSpan? expiry = null)
        {
            // Null, or a span longer than int.MaxValue seconds, maps to -1, which is passed as "no
            // expiry". Part seconds round up; for example, 400 ms gives 1.
            var expire = expiry == null ? -1 :
                (expiry.Value.TotalSeconds > int.MaxValue ? -1 : Convert.ToInt32(Math.Ceiling(expiry.Value.TotalSeconds)));
            // The expire value is in seconds; the -1 case stores the value with no expiry.
            return RedisHelper.Set(key, obj, expire);
        }

        /// <summary>
        /// Uses the same second conversion as Set: null or more than int.MaxValue seconds becomes
        /// -1, and part seconds round up.
        /// </summary>
        public async Task<bool> SetAsync<T>(string key, T obj, TimeSpan? expiry = null)
        {
            return await RedisHelper.SetAsync(key, obj, expiry == null ? -1 :
                (expiry.Value.TotalSeconds > int.MaxValue ? -1 : Convert.ToInt32(Math.Ceiling(expiry.Value.TotalSeconds))));
        }
        /// <summary>
        /// 插入排序集合
        /// </summary> 
        /// <param name="key"></param>
        /// <param name="obj"></param>
        /// <param name="score"></param>
        /// <returns>是否有新元素加入</returns>
        public bool SortedSetAdd<T>(string key, T obj, double score)
        {
            // The score becomes decimal via ToDecimal; Redis ZADD counts only new members, so
            // updating the score of an existing member returns false.
            return RedisHelper.ZAdd(key, (score.ToDecimal(), obj)) > 0;
        }
        public async Task<bool> SortedSetAddAsync<T>(string key, T obj, double score)
        {
            return await RedisHelper.ZAddAsync(key, (score.ToDecimal(), obj)) > 0;
        }
        /// <summary>
        /// 有序集合
        /// </summary>
        /// <param name="key"></param>
        /// <param name="scoreMembers"></param>
        /// <returns>是否有新元素加入到有序集合中</returns>
        public bool SortedSetAdd(string key, params (double score, object obj)[] scoreMembers)
        {
            bool result;
            // A null or empty array returns false without any call to Redis.
            if (scoreMembers == null || scoreMembers.Count() < 1)
            {
                result = false;

            }
            else
            {
                (decimal score, object obj)[] arr = scoreMembers.Select(a => (score: a.score.ToDecimal(), obj: a.obj)).ToArray();
                result = RedisHelper.ZAdd(key, arr) > 0;
            }
            return result;

        }
        /// <summary>
        /// 获取集合
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<T> SortedSetRangeByRank<T>(string key)
        {
            // The range 0 to -1 returns the whole set in ascending score order.
            var objs = RedisHelper.ZRange<T>(key, 0, -1);
            if (objs == null) return null;
            return objs.ToList();
        }
        /// <summary>
        /// 按分数区间获取有序集合的元素
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="min">最小分数</param>
        /// <param name="max">最大分数</param>
        /// <param name="limit"></param>
        /// <param name="offset">偏移</param>
        /// <returns></returns>
        public List<T> SortedSetRangeByScore<T>(string key, decimal min, decimal max, long? limit = null, long offset = 0)
        {
            // Bounds are inclusive scores; limit and offset page through the matches, and a null
            // limit returns all of them.
            var objs = RedisHelper.ZRangeByScore<T>(key, min: min, max: max, limit: limit, offset: offset);
            if (objs == null) return null;
            return objs.ToList();
        }
        public async Task<List<T>> SortedSetRangeByRankAsync<T>(string key)
        {
            // A null result from Redis comes back as null rather than an empty list.
            var objs = await RedisHelper.ZRangeAsync<T>(key, 0, -1);
            return objs?.ToList();
        }
        /// <summary>
        /// 有序集合删除
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool SortedSetRemove<T>(string key, T obj)
        {
            // True only when the member was present and removed.
            return RedisHelper.ZRem(key, obj) > 0;
        }
        /// <summary>
        /// 获取有序集合元素的总数
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public long SortedSetZCard(string key)
        {
            return RedisHelper.ZCard(key);
        }

        /// <summary>
        /// 移除指定区域的键，注意redis的键不存在也会返回0，返回值是影响的键/元素个数
        /// </summary>
        /// <param name="key"></param>
        /// <param name="start">默认为0</param>
        /// <param name="stop">默认为-1</param>
        /// <param name="openRAM">是否是打开本地缓存</param> 
        /// <returns></returns>
        public long SortedZRemRangeByRank(string key, long start = 0, long stop = -1, bool openRAM = false)
        {
            if (openRAM)
            {
                if (_options.IsSubscribeRemoveMemoryCache)
                {
                    RedisHelper.LPush(SubscribeRemoveMemoryCacheKey, key);
                }
                else
                {
                    if (_memoryCache.TryGetValue(key, out object _))
                    {
                        _memoryCache.Remove(key);
                    }
                }
            }
            // A missing key returns 0 before any delete is sent.
            if (!KeyExists(key)) return 0;
            // Only the default range (0, -1) deletes the whole key, which returns 1 rather than
            // the member count; any other range, such as 0 to 2, removes up to three members and
            // returns how many went.
            if (start != 0 || stop != -1)
            {
                return RedisHelper.ZRemRangeByRank(key, start, stop);
            }
            return RedisHelper.Del(key);
        }
        /// <summary>
        /// Same order and rules as SortedZRemRangeByRank; the broadcast push and the existence
        /// check run synchronously before the awaited delete.
        /// </summary>
        public async Task<long> SortedZRemRangeByRankAsync(string key, long start = 0, long stop = -1, bool openRAM = false)
        {
            if (openRAM)
            {
                if (_options.IsSubscribeRemoveMemoryCache)
                {
                    RedisHelper.LPush(SubscribeRemoveMemoryCacheKey, key);
                }
                else
                {
                    if (_memoryCache.TryGetValue(key, out object _))
                    {
                        _memoryCache.Remove(key);
                    }
                }
            }
            if (!KeyExists(key)) return 0;
            if (start != 0 || stop != -1)
            {
                return await RedisHelper.ZRemRangeByRankAsync(key, start, stop);
            }
            return await RedisHelper.DelAsync(key);
        }

        /// <summary>
        /// Throws ArgumentException for a non-positive timeout or a blank resource; the lock key is
        /// the trimmed resource prefixed with "Lock:".
        /// </summary>
        public T GetDistributedLock<T>(string resource, int timeoutSeconds, Func<T> func)
        {
            T result;
            try
            {
                if (timeoutSeconds <= 0 || string.IsNullOrWhiteSpace(resource))
                {
                    throw new ArgumentException($"超时时间与分布式锁对象不合法--key:{resource}--expiryTime--{timeoutSeconds}");
                }
                using (var aquire = RedisHelper.Lock($"Lock:{resource?.Trim()}", timeoutSeconds))
                {
                    // When the lock is not obtained, func never runs and default(T) is returned,
                    // which callers cannot tell apart from a func that returned default.
                    if (aquire == null)
                    {
                        return default;
                    }
                    else
                    {
                        result = func();
                        // Unlock runs only after func returns normally; if func throws, the using
                        // block still disposes the lock object before the catch logs and rethrows.
                        aquire.Unlock();
                        return result;
                    }
                }
            }
            catch (Exception ex)
            {

                RALVAVEXRedisExceptionLog.LogError(ex, ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Uses the "LockAsync:" prefix and the RedLock factory, so it does not share keys with the
        /// synchronous lock on the same resource; unlike the sync form, exceptions are not logged
        /// here.
        /// </summary>
        public async Task<T> GetDistributedLockAsync<T>(string resource, int timeoutSeconds, Func<Task<T>> func)
        {
            if (timeoutSeconds <= 0 || string.IsNullOrWhiteSpace(resource))
            {
                throw new ArgumentException($"超时时间与分布式锁对象不合法--key:{resource}--expiryTime--{timeoutSeconds}");
            }

            // timeoutSeconds sets the lock expiry; acquisition is retried every second for up to
            // ten seconds before IsAcquired is checked.
            using (var redLock = await GetDistributedLock().CreateLockAsync($"LockAsync:{resource?.Trim()}", TimeSpan.FromSeconds(timeoutSeconds), TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(1)))
            {
                if (redLock.IsAcquired)
                {
                    return await func();
                }
                else
                {
                    // On failure, writes a yellow-on-black console line with the current thread id
                    // and returns default without running func.
                    Console.BackgroundColor = ConsoleColor.Black;
                    Console.ForegroundColor = ConsoleColor.Yellow;
                    Console.WriteLine($"当前线程：{System.Threading.Thread.CurrentThread.ManagedThreadId}--未拿到锁!!");
                    return default;
                }
            }

        }

        /// <summary>
        /// The expiry covers the whole hash key and is set only when HSet returns true, which Redis
        /// does for a new field; overwriting an existing field leaves the TTL as it was, and 0 or
        /// less never sets one.
        /// </summary>
        public bool HSet<T>(string key, string field, T value, int expirationMinute = 1)
        {
            var ret = RedisHelper.HSet(key, field, value);
            if (ret && expirationMinute > 0)
            {
                RedisHelper.Expire(key, TimeSpan.FromMinutes(expirationMinute));
            }

            return ret;
        }

        /// <summary>
        /// A null or empty array returns true without calling Redis.
        /// </summary>
        public bool HMSet<T>(string key, KeyValuePair<string, T>[] keyValues, int expirationMinute = 1)
        {
            if (keyValues is null || !keyValues.Any())
            {
                return true;
            }

            // Flattens the pairs into field, value order; for example, [("a",1),("b",2)] becomes
            // ["a",1,"b",2].
            var objects = new object[keyValues.Length * 2];
            var index = 0;
            for (var i = 0; i < keyValues.Length; i++)
            {
                objects[index++] = keyValues[i].Key;
                objects[index++] = keyValues[i].Value;
            }
            var ret = RedisHelper.HMSet(key, objects);
            // The expiry is applied only when HMSet reports success, and it resets the TTL of the
            // whole hash.
            if (ret && expirationMinute > 0)
            {
                RedisHelper.Expire(key, TimeSpan.FromMinutes(expirationMinute));
            }
            return ret;
        }

        /// <summary>
        /// Reads one field of the hash, deserialized as T.
        /// </summary>
        public T HGet<T>(string key, string field)
        {
            return RedisHelper.HGet<T>(key, field);
        }
        /// <summary>
        /// 根据key获取redis内，所有的键值对
        /// 键值对：Key是对应的Hash中的key，value是对应Hash中的Value
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public Dictionary<string, T> HGetAll<T>(string key)
        {
            return RedisHelper.HGetAll<T>(key);
        }

        /// <summary>
        /// Async form of HSet with the same rule that the expiry is set only on a true result.
        /// </summary>
        public async Task<bool> HSetAsync<T>(string key, string field, T value, int expirationMinute = 1)
        {
            var isSet = await RedisHelper.HSetAsync(key, field, value);
            if (isSet && expirationMinute > 0)
            {
                await RedisHelper.ExpireAsync(key, TimeSpan.FromMinutes(expirationMinute));
            }

            return isSet;
        }

        /// <summary>
        /// Async form of HMSet, with the same empty-input shortcut, flattening and expiry rule.
        /// </summary>
        public async Task<bool> HMSetAsync<T>(string key, KeyValuePair<string, T>[] keyValues, int expirationMinute = 1)
        {
            if (keyValues is null || !keyValues.Any())
            {
                return true;
            }

            var objects = new object[keyValues.Length * 2];
            var index = 0;
            for (var i = 0; i < keyValues.Length; i++)
            {
                objects[index++] = keyValues[i].Key;
                objects[index++] = keyValues[i].Value;
            }
            var isSet = await RedisHelper.HMSetAsync(key, objects);
            if (isSet && expirationMinute > 0)
            {
                await RedisHelper.ExpireAsync(key, TimeSpan.FromMinutes(expirationMinute));
            }
            return isSet;
        }

        public async Task<T> HGetAsync<T>(string key, string field)
        {
            return await RedisHelper.HGetAsync<T>(key, field);
        }
        /// <summary>
        /// 根据key获取redis内，所有的键值对
        /// 键值对：Key是对应的Hash中的key，value是对应Hash中的Value
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<Dictionary<string, T>> HGetAllAsync<T>(string key)
        {
            return await RedisHelper.HGetAllAsync<T>(key);
        }
        /// <summary>
        /// 以秒为单位返回 key 的剩余过期时间
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public long Ttl(string key)
        {
            // Redis returns -1 for a key without expiry and -2 for a missing key.
            return RedisHelper.Ttl(key);
        }
        /// <summary>
        /// 以毫秒为单位返回 key 的剩余过期时间
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public long PTtl(string key)
        {
            return RedisHelper.PTtl(key);
        }
        /// <summary>
        /// 以秒为单位返回 key 的剩余过期时间
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<long> TtlAsync(string key)
        {
            return await RedisHelper.TtlAsync(key);
        }
        /// <summary>
        /// 以毫秒为单位返回 key 的剩余过期时间
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<long> PTtlAsync(string key)
        {
            return await RedisHelper.PTtlAsync(key);
        }
        /// <summary>
        /// A missing key is treated by Redis as 0 before the increment, so the first call with the
        /// default returns 1.
        /// </summary>
        public async Task<long> IncrByAsync(string key, long value = 1)
        {
            return await RedisHelper.IncrByAsync(key, value);
        }
        public long IncrBy(string key, long value = 1)
        {
            return RedisHelper.IncrBy(key, value);
        }
        /// <summary>
        /// Returns whether Redis applied the expiry, which is false for a missing key.
        /// </summary>
        public async Task<bool> ExpireAsync(string key, TimeSpan expire)
        {
            return await RedisHelper.ExpireAsync(key, expire);
        }
        public bool Expire(string key, TimeSpan expire)
        {
            return RedisHelper.Expire(key, expire);
        }
    }
}
