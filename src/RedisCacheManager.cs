/*
 * Implements ICacheManager over an IOHLRedis client plus a process-local IMemoryCache taken from
 * RALVAVEXMemoryCache. Most members forward directly to the Redis client. Set and SetAsync require
 * keys with at least three colon-separated segments, and can record each key in a sorted set named
 * by its first two segments or by a group; RemoveByParentKey reads that set to delete the recorded
 * keys. The ZSetList methods store lists as sorted sets with a companion "<key>.ZSetList" marker
 * carrying the expiry. Reads treat a missing marker as expired, clear the set and evict the local
 * copy, and local entries are timed to the remaining Redis TTL.
 */
using CSRedis;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using RALVAVEX.Cache.RALVAVEXMemoryCache;
using RALVAVEX.Cache.Redis;
using RALVAVEX.Utility;
using RedLockNet;
using StackExchange.Redis;
using System.Collections.Generic;

namespace RALVAVEX.Cache
{
    /// <summary>
    /// Redis缓存管理器
    /// </summary>
    public class RedisCacheManager : ICacheManager
    {
        /// <summary>
        /// Carries every Redis operation except list pushes and subscriptions, which go through the
        /// static RedisHelper.
        /// </summary>
        private readonly IOHLRedis _redisCache;

        /// <summary>
        /// Consulted only when a caller passes openRAM = true. It is local to this process, so
        /// removing an entry here leaves copies held by other processes untouched.
        /// </summary>
        private readonly IMemoryCache _memoryCache;
        /// <summary>
        /// Only IsSubscribeRemoveMemoryCache is read, to choose how memory entries are evicted.
        /// </summary>
        private readonly RedisCacheOptions _options;

        public RedisCacheManager(IOHLRedis redisCache, RALVAVEXMemoryCache.RALVAVEXMemoryCache ralvavexMemoryCache, RedisCacheOptions options)
        {
            _redisCache = redisCache;

            // Copies the Instance reference once, so assigning a new Instance on
            // ralvavexMemoryCache afterwards does not affect this manager.
            _memoryCache = ralvavexMemoryCache.Instance;
            _options = options;
        }

        public string DefaultPrefix => _redisCache.DefaultPrefix;


        /// <summary>
        /// 覆盖父缓存实例
        /// </summary>
        public async Task<T> GetAsync<T>(string key)
        {
            // Reads straight from Redis; the memory cache is never consulted for plain keys.
            return await _redisCache.GetAsync<T>(key);
        }

        #region Set
        /// <summary>
        /// 设置缓存方法
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key">key.key值必须满足规则:模块名:类名:业务方法名:参数(可选) 如:SystemApi:ProgramService:ProgramTable</param>
        /// <param name="data">缓存数据</param>
        /// <param name="cacheTime">缓存时间(分钟)</param>
        /// <param name="keyStoredGroup">key的存储组,包含数祖集合的key 如:SystemApi:ProgramService(key存储组的key规则必须是:模块名:类名)</param>
        /// <param name="isInsertNull">是否插入空值，用于解决缓存穿透问题，默认为true</param>
        /// <param name="isStoredParentKey">是否存储父级key，用于清理父级缓存key，如bac:curGetData，会存储bac:curGetData，bac:curGetData:xxxx,bac:curGetData:yyyy等key，默认为false</param>
        public async Task<bool> SetAsync(string key, object data, int cacheTime, string keyStoredGroup = "", bool isInsertNull = true, bool isStoredParentKey = false)
        {
            try
            {
                // With isInsertNull false, null data is not written, yet true is returned, so the
                // caller cannot tell a skipped write from a stored one.
                if (!isInsertNull)
                {
                    if (data == null)
                        return true;
                }
                string parentKey = string.Empty;
                string[] keys = key.Split(':');
                // Example: "SystemApi:ProgramService:ProgramTable" splits into 3 parts, giving
                // parentKey "SystemApi:ProgramService". A key such as "a:b" has only 2 parts,
                // leaves parentKey empty and is rejected below, even when isStoredParentKey is
                // false.
                if (keys.Length > 2)
                {
                    parentKey = string.Join(":", keys.Take(2));
                }

                if (string.IsNullOrWhiteSpace(parentKey))
                    throw new RALVAVEXException("redis key不符合规则.key值必须满足规则:模块名:类名:业务方法名:参数(可选) 如:SystemApi:ProgramService:ProgramTable");
                // Only the exact value int.MaxValue is reduced: 2147483647 / 60 = 35791394 minutes
                // (about 68 years). Any other value, including zero or a negative number, goes to
                // FromMinutes unchanged.
                if (cacheTime == int.MaxValue)
                {
                    cacheTime = cacheTime / 60;
                }
                bool result = await _redisCache.SetAsync(key, data, TimeSpan.FromMinutes(cacheTime));
                // The parent index is written only after a successful set. Every member gets score
                // 1, so Redis orders members with equal scores by their bytes.
                if (result && isStoredParentKey)
                {
                    _redisCache.SortedSetAdd(parentKey, key, 1);
                }
                // The group index is updated whether or not the set succeeded. A member added
                // twice stays a single member.
                if (!string.IsNullOrWhiteSpace(keyStoredGroup))
                {
                    _redisCache.SortedSetAdd(keyStoredGroup, key, 1);
                }
                return result;
            }
            catch (Exception ex)
            {
                // A null key fails at Split and lands here too. It is logged with its key and
                // rethrown with `throw;`, which keeps the original stack trace.
                RALVAVEXRedisExceptionLog.LogError(ex, $"redisKey:{key},error:{ex.Message}");
                throw;
            }

        }
        #endregion
        /// <summary>
        /// 获取缓存方法
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public T Get<T>(string key)
        {
            return _redisCache.Get<T>(key);
        }


        /// <typeparam name="T"></typeparam>
        /// <param name="key">key.key值必须满足规则:模块名:类名:业务方法名:参数(可选) 如:SystemApi:ProgramService:ProgramTable</param>
        /// <param name="data">缓存数据</param>
        /// <param name="cacheTime">缓存时间(分钟)</param>
        /// <param name="keyStoredGroup">key的存储组,包含key值集合的key名 如:SystemApi:ProgramService(key存储组的key规则必须是:模块名:类名)</param>
        /// <param name="isInsertNull">是否插入空值，用于解决缓存穿透问题，默认为true</param>
        public bool Set(string key, object data, int cacheTime, string keyStoredGroup = "", bool isInsertNull = true, bool isStoredParentKey = false)
        {
            // Synchronous twin of SetAsync, with the same null handling, three-segment key rule,
            // int.MaxValue adjustment and parent/group indexing.
            try
            {
                if (!isInsertNull)
                {
                    if (data == null)
                        return true;
                }
                string parentKey = string.Empty;
                string[] keys = key.Split(':');
                if (keys.Length > 2)
                {
                    parentKey = string.Join(":", keys.Take(2));
                }

                if (string.IsNullOrWhiteSpace(parentKey))
                    throw new RALVAVEXException("redis key不符合规则.key值必须满足规则:模块名:类名:业务方法名:参数(可选) 如:SystemApi:ProgramService:ProgramTable");

                if (cacheTime == int.MaxValue)
                {
                    cacheTime = cacheTime / 60;
                }
                bool result = _redisCache.Set(key, data, TimeSpan.FromMinutes(cacheTime));
                if (result && isStoredParentKey)
                {
                    _redisCache.SortedSetAdd(parentKey, key, 1);
                }
                if (!string.IsNullOrWhiteSpace(keyStoredGroup))
                {
                    _redisCache.SortedSetAdd(keyStoredGroup, key, 1);
                }
                return result;
            }
            catch (Exception ex)
            {
                RALVAVEXRedisExceptionLog.LogError(ex, $"redisKey:{key},error:{ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// 验证缓存项是否存在
        /// </summary>
        /// <param name="key">缓存Key</param>
        /// <returns>是否存在</returns>
        public virtual bool IsSet(string key)
        {
            // Checks Redis only; an entry held in the memory cache alone does not count.
            return _redisCache.KeyExists(key);
        }

        /// <summary>
        /// 删除缓存
        /// </summary>
        /// <param name="key">缓存key</param>
        public void Remove(string key)
        {
            _redisCache.KeyDelete(key);
        }

        /// <summary>
        /// 批量删除缓存
        /// </summary>
        /// <param name="keys">缓存key数组</param>
        public void Remove(string[] keys)
        {
            // Deletes all given keys in one forwarded call, rather than looping over Remove.
            _redisCache.KeyDelete(keys);
        }

        /// <summary>
        /// Pass a parent key such as "SystemApi:ProgramService" or a keyStoredGroup name. Every
        /// member recorded by Set is deleted as a cache key, one call per member. The index sorted
        /// set itself is left in place.
        /// </summary>
        public void RemoveByParentKey(string key)
        {
            _redisCache.SortedSetRangeByRank<string>(key).ForEach(r =>
            {
                Remove(r);
            });
        }

        /// <summary>
        /// 根据key模糊匹配规则查询缓存key
        /// </summary>
        /// <param name="pattern">模式匹配key</param>
        /// <returns></returns>
        public string[] GetKeysByPattern(string pattern)
        {
            return _redisCache.GetKeysByPattern(pattern);
        }

        public async Task<string[]> GetKeysByPatternAsync(string pattern)
        {
            return await _redisCache.GetKeysByPatternAsync(pattern);
        }

        /// <summary>
        /// The default score of 0 gives all members equal rank, so reads return them in byte order
        /// of the stored member, not in insertion order.
        /// </summary>
        public void ZAdd<T>(string key, T obj, double score = 0)
        {
            _redisCache.SortedSetAdd(key, obj, score);
        }

        public void ZRem<T>(string key, T obj)
        {
            _redisCache.SortedSetRemove(key, obj);
        }

        public List<string> ZRange(string key)
        {
            return _redisCache.SortedSetRangeByRank<string>(key);
        }

        /// <summary>
        /// Converts whatever sequence the client returns into a List, and passes a null result on
        /// as null.
        /// </summary>
        public List<T> ZRangeByScore<T>(string key, decimal min, decimal max, long? limit = null, long offset = 0)
        {
            var list = _redisCache.SortedSetRangeByScore<T>(key, min, max, limit, offset);
            if (list == null)
            {
                return null;
            }
            return list.ToList();
        }
        /// <summary>
        /// 内存+redis 更新缓存机制:采用redis进行控制时间(利用key的ttl控制时间),redis 订阅更新
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<T> ZRangeT<T>(string key, bool openRAM = false)
        {
            // A non-null local entry is returned at once. A null entry falls through, but
            // GetOrCreate then finds that existing entry and returns the same null without reading
            // Redis again.
            List<T> value;
            if (openRAM && _memoryCache.TryGetValue(key, out value))
            {
                if (value != null)
                {
                    return value;
                }
            }
            if (openRAM)
            {
                return _memoryCache.GetOrCreate(key, cacheEntry =>
                     {
                         long redisTTL = Ttl(key);
                         // The local copy mirrors the Redis TTL. For example, 120 seconds
                         // remaining makes the memory entry expire in 2 minutes. A TTL of 1 or
                         // less, including the negative values Redis reports for keys that have no
                         // expiry or do not exist, falls back to 30 days.
                         cacheEntry.AbsoluteExpirationRelativeToNow = redisTTL > 1 ? TimeSpan.FromSeconds(redisTTL) : TimeSpan.FromDays(30);
                         return _redisCache.SortedSetRangeByRank<T>(key);
                     });
            }
            else
            {
                // Without openRAM, every call reads the whole sorted set from Redis.
                return _redisCache.SortedSetRangeByRank<T>(key);
            }
        }

        /// <summary>
        /// 内存+redis 更新缓存机制: 采用redis进行控制时间,访问时间,redis 订阅更新
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<T> ZRangeList<T>(string key, bool openRAM = false)
        {
            List<T> value;
            // A local hit is returned without checking the marker key, so the copy can outlive the
            // marker until its own expiry or eviction.
            if (openRAM && _memoryCache.TryGetValue(key, out value))
            {
                if (value != null)
                {
                    return value;
                }
            }
            // ZSetList writes the marker with the expiry and leaves the set itself without one, so
            // the marker's presence is what says the list is still valid.
            bool isSetZSetList = _redisCache.KeyExists($"{key}.ZSetList");
            if (isSetZSetList)
            {
                if (openRAM)
                {
                    return _memoryCache.GetOrCreate(key, cacheEntry =>
                    {
                        // The TTL comes from the marker, because it is the only key that carries
                        // the list's expiry.
                        long redisTTL = Ttl($"{key}.ZSetList");
                        cacheEntry.AbsoluteExpirationRelativeToNow = redisTTL > 1 ? TimeSpan.FromSeconds(redisTTL) : TimeSpan.FromDays(30);
                        return _redisCache.SortedSetRangeByRank<T>(key);
                    });
                }
                else
                {
                    return _redisCache.SortedSetRangeByRank<T>(key);
                }
            }
            else// 数据过期,否则会删除订阅 数据
            {
                // Rank 0 to -1 covers the whole set, so all members are removed and the set is
                // emptied.
                _redisCache.SortedZRemRangeByRank(key, 0, -1);
                if (openRAM)
                {
                    // With the option on, the key is queued on the shared Redis list for whatever
                    // consumes it. Otherwise only this process's entry is dropped.
                    if (_options.IsSubscribeRemoveMemoryCache)
                    {
                        RedisHelper.LPush(CSRedisCache.SubscribeRemoveMemoryCacheKey, key);
                    }
                    else
                    {
                        if (_memoryCache.TryGetValue(key, out value))
                        {
                            _memoryCache.Remove(key);
                        }
                    }
                }
                // Null signals "expired or never set", which the factory overloads treat as a
                // miss.
                return null;
            }
        }
        /// <summary>
        /// redis+内存 设置
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="list"></param>
        /// <param name="expiration"></param>
        /// <param name="openRAM"></param>
        public void ZSetList<T>(string key, List<T> list, TimeSpan? expiration = null, bool openRAM=false)
        {
            ArgumentCheck.NotNullOrWhiteSpace(key, nameof(key));
            // A null or empty list returns before touching Redis, so any existing set and marker
            // are left as they were.
            if (list == null || list.Count == 0)
            {
                return;
            }
            string opKey = $"{key}.ZSetList";
            // The marker carrying the expiry is written first; its presence is what ZRangeList
            // later checks.
            _redisCache.Set(opKey, 1, expiration);

            // Existing members are cleared before re-adding, so the stored set holds exactly the
            // new list. Items equal as sorted-set members are stored once, so reading back can
            // yield fewer items than were passed.
            if (_redisCache.SortedSetZCard(key) > 0)
            {
                _redisCache.SortedZRemRangeByRank(key, 0, -1);
            }

            // Each item goes through ZAdd with score 0, one Redis call per item.
            list?.ForEach(item =>
            {
                ZAdd<T>(key, item);
            });
            // The local copy is evicted after the Redis write, so the next openRAM read reloads
            // the new list.
            if (openRAM)
            {
                if (_options.IsSubscribeRemoveMemoryCache)
                {
                    RedisHelper.LPush(CSRedisCache.SubscribeRemoveMemoryCacheKey, key);
                }
                else
                {
                    if (_memoryCache.TryGetValue(key, out _))
                    {
                        _memoryCache.Remove(key);
                    }
                }
            }

        }
        /// <summary>
        /// redis SortedSet + 内存 获取数据为空时 采用委托缓存数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key">缓存key</param>
        /// <param name="factory">获取数据为空时 采用委托缓存数据</param>
        /// <param name="expiration">redis过期时间</param>
        /// <param name="openRAM"></param>
        /// <returns></returns>
        public List<T> ZRangeList<T>(string key, Func<List<T>> factory, TimeSpan expiration, bool openRAM=false)
        {
            ArgumentCheck.NotNullOrWhiteSpace(key, nameof(key));

            try
            {
                // The null check is what triggers loading: an expired marker or a missing key both
                // come back as null here.
                List<T> result = ZRangeList<T>(key, openRAM);
                if (result == null)
                {
                    if (factory != null)
                    {
                        // The factory's list is returned to the caller even if it is empty.
                        // ZSetList stores nothing for an empty list, though, so the next call runs
                        // the factory again.
                        var value = factory();
                        if (value != null)
                        {
                            ZSetList<T>(key, value, expiration, openRAM);
                            return value;
                        }
                    }
                    // Reached for a null factory or a null factory result; in both cases nothing
                    // is written to Redis.
                    return null;
                }
                else
                {
                    return result;
                }
            }
            catch (Exception ex)
            {
                // The key check sits before the try, so a blank key is logged once by
                // ArgumentCheck and not again here.
                RALVAVEXRedisExceptionLog.LogError(ex, $"redisKey:{key}，Error:{ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// 内存+redis 更新缓存机制:采用redis进行控制时间(利用key的ttl控制时间),redis 订阅更新
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<List<T>> ZRangeTAsync<T>(string key, bool openRAM)
        {
            // Async twin of ZRangeT; here openRAM has no default and must be passed.
            List<T> value;
            if (openRAM && _memoryCache.TryGetValue(key, out value))
            {
                if (value != null)
                {
                    return value;
                }
            }
            if (openRAM)
            {
                return await _memoryCache.GetOrCreateAsync(key, async cacheEntry =>
                {
                    long redisTTL = await TtlAsync(key);
                    cacheEntry.AbsoluteExpirationRelativeToNow = redisTTL > 1 ? TimeSpan.FromSeconds(redisTTL) : TimeSpan.FromDays(30);
                    // Reads the set by key, while the TTL above is taken from the set itself and
                    // not from the marker.
                    return await _redisCache.SortedSetRangeByRankAsync<T>(key);
                });
            }
            else
            {
                return await _redisCache.SortedSetRangeByRankAsync<T>(key);
            }
        }

        /// <summary>
        /// 内存+redis 更新缓存机制: 采用redis进行控制时间,访问时间,redis 订阅更新
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<List<T>> ZRangeListAsync<T>(string key, bool openRAM)
        {
            // Async twin of ZRangeList, with the same marker check, local-copy shortcut and expiry
            // handling.
            List<T> value;
            if (openRAM && _memoryCache.TryGetValue(key, out value))
            {
                if (value != null)
                {
                    return value;
                }
            }
            string nameKey = $"{key}.ZSetList";
            bool isSetZSetList = _redisCache.KeyExists(nameKey);
            if (isSetZSetList)
            {
                if (openRAM)
                {
                    return await _memoryCache.GetOrCreateAsync(key, async cacheEntry =>
                    {
                        // The TTL is read from the marker key, as in the synchronous ZRangeList.
                        long redisTTL = await TtlAsync(nameKey);
                        cacheEntry.AbsoluteExpirationRelativeToNow = redisTTL > 1 ? TimeSpan.FromSeconds(redisTTL) : TimeSpan.FromDays(30);
                        return await _redisCache.SortedSetRangeByRankAsync<T>(key);
                    });
                }
                else
                {
                    return await _redisCache.SortedSetRangeByRankAsync<T>(key);
                }
            }
            else// 数据过期,否则会删除订阅 数据
            {
                // Clears the whole set asynchronously before the null return, as the synchronous
                // version does.
                await _redisCache.SortedZRemRangeByRankAsync(key, 0, -1);
                if (openRAM)
                {
                    if (_options.IsSubscribeRemoveMemoryCache)
                    {
                        RedisHelper.LPush(CSRedisCache.SubscribeRemoveMemoryCacheKey, key);
                    }
                    else
                    {
                        if (_memoryCache.TryGetValue(key, out value))
                        {
                            _memoryCache.Remove(key);
                        }
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// redis+内存 设置
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="list"></param>
        /// <param name="expiration"></param>
        /// <param name="openRAM"></param>
        public async Task ZSetListAsync<T>(string key, List<T> list, TimeSpan? expiration = null, bool openRAM = false)
        {
            ArgumentCheck.NotNullOrWhiteSpace(key, nameof(key));
            if (list == null || list.Count == 0)
            {
                return;
            }
            string opKey = $"{key}.ZSetList";
            // The marker is awaited first, then the set is cleared and refilled, keeping the same
            // order of steps as ZSetList.
            await _redisCache.SetAsync(opKey, 1, expiration);

            if (_redisCache.SortedSetZCard(key) > 0)
            {
                await _redisCache.SortedZRemRangeByRankAsync(key, 0, -1);
            }

            foreach (var item in list)
            {
                // Adds each item with score 0 directly, matching ZAdd's default, and awaits one
                // call per item in list order.
                await _redisCache.SortedSetAddAsync<T>(key, item, 0);
            }
            if (openRAM)
            {
                if (_options.IsSubscribeRemoveMemoryCache)
                {
                    RedisHelper.LPush(CSRedisCache.SubscribeRemoveMemoryCacheKey, key);
                }
                else
                {
                    if (_memoryCache.TryGetValue(key, out _))
                    {
                        _memoryCache.Remove(key);
                    }
                }
            }
        }
        /// <summary>
        /// redis SortedSet + 内存 获取数据为空时 采用委托缓存数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key">缓存key</param>
        /// <param name="factory">获取数据为空时 采用委托缓存数据</param>
        /// <param name="expiration">redis过期时间</param>
        /// <param name="openRAM"></param>
        /// <returns></returns>
        public async Task<List<T>> ZRangeListAsync<T>(string key, Func<Task<List<T>>> factory, TimeSpan expiration, bool openRAM = false)
        {
            ArgumentCheck.NotNullOrWhiteSpace(key, nameof(key));

            try
            {
                // Goes through the async read, so an expired marker empties the set before the
                // factory is consulted.
                List<T> result = await ZRangeListAsync<T>(key, openRAM);
                if (result == null)
                {
                    if (factory != null)
                    {
                        var value = await factory();
                        if (value != null)
                        {
                            // A non-null factory result is stored (or skipped, if empty) before
                            // being returned, as in the synchronous overload.
                            await ZSetListAsync<T>(key, value, expiration, openRAM);
                            return value;
                        }
                    }
                    return null;
                }
                else
                {
                    return result;
                }
            }
            catch (Exception ex)
            {
                RALVAVEXRedisExceptionLog.LogError(ex, $"redisKey:{key}，Error:{ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// redis实现 分布式锁
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="resource"></param>
        /// <param name="timeoutSeconds"></param>
        /// <param name="func"></param>
        /// <returns></returns>
        public T GetDistributedLock<T>(string resource, int timeoutSeconds, Func<T> func)
        {
            try
            {
                // The resource must follow the same three-segment rule as cache keys. parentKey
                // serves only this check and is not used afterwards.
                string parentKey = string.Empty;
                string[] keys = resource.Split(':');
                if (keys.Length > 2)
                {
                    parentKey = string.Join(":", keys.Take(2));
                }
                if (string.IsNullOrWhiteSpace(parentKey))
                    throw new RALVAVEXException("redis key不符合规则.key值必须满足规则:模块名:类名:业务方法名:参数(可选) 如:SystemApi:ProgramService:ProgramTable");

                // Acquiring the lock, applying timeoutSeconds and running func are all left to the
                // client. Its result is returned unchanged.
                return _redisCache.GetDistributedLock<T>(resource, timeoutSeconds, func);
            }
            catch (Exception ex)
            {
                // Only the message is logged here, without the resource name, then the exception
                // is rethrown.
                RALVAVEXRedisExceptionLog.LogError(ex, ex.Message);
                throw;
            }
        }

        public async Task<T> GetDistributedLockAsync<T>(string resource, int timeoutSeconds, Func<Task<T>> func)
        {
            try
            {
                string parentKey = string.Empty;
                string[] keys = resource.Split(':');
                if (keys.Length > 2)
                {
                    parentKey = string.Join(":", keys.Take(2));
                }
                if (string.IsNullOrWhiteSpace(parentKey))
                    throw new RALVAVEXException("redis key不符合规则.key值必须满足规则:模块名:类名:业务方法名:参数(可选) 如:SystemApi:ProgramService:ProgramTable");

                // Same validation as the synchronous lock, then the awaited result of the client's
                // lock call is returned.
                return await _redisCache.GetDistributedLockAsync<T>(resource, timeoutSeconds, func);
            }
            catch (Exception ex)
            {
                RALVAVEXRedisExceptionLog.LogError(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// redis实现（hash）
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="field"></param>
        /// <param name="value"></param>
        /// <param name="expirationMinute"></param>
        /// <returns></returns>
        public bool HSet<T>(string key, string field, T value, int expirationMinute = 1)
        {
            // expirationMinute defaults to 1, so hash fields written without it expire after a
            // minute if the client applies that value.
            return _redisCache.HSet(key, field, value, expirationMinute);
        }

        /// <summary>
        /// 批量赋值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="keyValues"></param>
        /// <param name="expirationMinute"></param>
        /// <returns></returns>
        public bool HMSet<T>(string key, KeyValuePair<string, T>[] keyValues, int expirationMinute = 1)
        {
            // Sets all pairs under one key, with the same one-minute default expiry as HSet.
            return _redisCache.HMSet(key, keyValues, expirationMinute);
        }

        /// <summary>
        /// 获取所有数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public T HGet<T>(string key, string field)
        {
            return _redisCache.HGet<T>(key, field);
        }
        /// <summary>
        /// 获取所有数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public Dictionary<string, T> HGetAll<T>(string key)
        {
            return _redisCache.HGetAll<T>(key);
        }

        /// <summary>
        /// redis实现（hash）
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="field"></param>
        /// <param name="value"></param>
        /// <param name="expirationMinute"></param>
        /// <returns></returns>
        public async Task<bool> HSetAsync<T>(string key, string field, T value, int expirationMinute = 1)
        {
            return await _redisCache.HSetAsync(key, field, value, expirationMinute);
        }

        /// <summary>
        /// 批量赋值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="keyValues"></param>
        /// <param name="expirationMinute"></param>
        /// <returns></returns>
        public async Task<bool> HMSetAsync<T>(string key, KeyValuePair<string, T>[] keyValues, int expirationMinute = 1)
        {
            return await _redisCache.HMSetAsync(key, keyValues, expirationMinute);
        }

        /// <summary>
        /// 获取所有数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public async Task<T> HGetAsync<T>(string key, string field)
        {
            return await _redisCache.HGetAsync<T>(key, field);
        }
        /// <summary>
        /// 获取所有数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<Dictionary<string, T>> HGetAllAsync<T>(string key)
        {
            return await _redisCache.HGetAllAsync<T>(key);
        }

        /// <summary>
        /// 获取匹配key剩余 存活时间(秒)
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public long Ttl(string key)
        {
            // The value in seconds is what ZRangeT and ZRangeList use to time their memory
            // entries.
            return _redisCache.Ttl(key);
        }

        /// <summary>
        /// 获取匹配key剩余 存活时间(毫秒)
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public long PTtl(string key)
        {
            return _redisCache.PTtl(key);
        }
        /// <summary>
        /// Async form of Ttl; ZRangeTAsync and ZRangeListAsync await it inside their memory-cache
        /// factories.
        /// </summary>
        public async Task<long> TtlAsync(string key)
        {
            return await _redisCache.TtlAsync(key);
        }

        /// <summary>
        /// 获取匹配key剩余 存活时间(毫秒)
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public async Task<long> PTtlAsync(string key)
        {
            return await _redisCache.PTtlAsync(key);
        }
        #region ---incr---
        /// <summary>
        /// 自增，并获得自增后的值（高并发安全）value为增幅值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public async Task<long> IncrByAsync(string key, long value = 1)
        {
            // The increment is done by Redis, so concurrent callers each get a distinct resulting
            // value. For example, starting from 5, IncrByAsync(k, 3) returns 8.
            return await _redisCache.IncrByAsync(key, value);
        }
        /// <summary>
        /// 自增，并获得自增后的值（高并发安全）value为增幅值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public long IncrBy(string key, long value = 1)
        {
            return _redisCache.IncrBy(key, value);
        }
        #endregion

        public async Task<bool> ExpireAsync(string key, TimeSpan expire)
        {
            return await _redisCache.ExpireAsync(key, expire);
        }

        /// <summary>
        /// Sets a new lifetime on an existing key and returns the client's success flag.
        /// </summary>
        public bool Expire(string key, TimeSpan expire)
        {
            return _redisCache.Expire(key, expire);
        }

        /// <summary>
        /// redis发布
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public long Publish<T>(string key, params T[] value)
        {
            // Pushes the values onto the head of a Redis list through the static RedisHelper, not
            // through _redisCache. The returned count is what LPush reports.
            return RedisHelper.LPush<T>(key, value);
        }

        /// <summary>
        /// redis订阅
        /// </summary>
        /// <param name="listKey"></param>
        /// <param name="onMessage"></param>
        public void SubscribeList(string listKey, Action<string> onMessage)
        {
            // Listening is handled by the static RedisHelper, so this depends on how RedisHelper
            // was set up, not on the injected client.
            RedisHelper.SubscribeList(listKey, onMessage);
        }

        /// <summary>
        /// redis订阅(不唯一)作用:多个client消费者，获取信息
        /// </summary>
        /// <param name="listKey"></param>
        /// <param name="clientId">clientId唯一UUID（必须）</param>
        /// <param name="onMessage"></param>
        public void SubscribeListBroadcast(string listKey, string clientId, Action<string> onMessage)
        {
            // clientId distinguishes this consumer from others on the same list, so each
            // registered client receives the messages.
            RedisHelper.SubscribeListBroadcast(listKey, clientId, onMessage);
        }
    }
}
