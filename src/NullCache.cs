/*
 * Implements the cache interface without storing anything. Reads return default(T), null, zero or
 * false, and writes and removals do nothing. The lock methods run the callback directly. The
 * factory overloads of ZRangeList return whatever the factory produces without keeping it. Callers
 * therefore see every lookup as a miss and every write as not stored.
 */
using CSRedis;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using RedLockNet;
using StackExchange.Redis;

namespace RALVAVEX.Cache
{
    /// <summary>
    /// Keeps no fields, so instances share no state and calls have no order requirement.
    /// </summary>
    public class NullCache : ICacheManager
    {
        public string DefaultPrefix => "";

        /// <summary>
        /// default(T) is null for reference types and zero for value types, so a caller cannot tell
        /// a miss from a stored default value.
        /// </summary>
        public T Get<T>(string key)
        {
            return default(T);
        }

        /// <summary>
        /// Always false, which matches Get never finding anything.
        /// </summary>
        public bool IsSet(string key)
        {
            return false;
        }

        public void Remove(string key)
        {

        }

        public void Remove(string[] keys)
        {

        }

        /// <summary>
        /// Returns null, not an empty array, so callers that iterate the result must check for null
        /// first.
        /// </summary>
        public string[] GetKeysByPattern(string pattern)
        {
            return null;
        }

        /// <summary>
        /// Same null result as the synchronous version, wrapped in an already completed task.
        /// </summary>
        public Task<string[]> GetKeysByPatternAsync(string pattern)
        {
            return Task.FromResult<string[]>(null);
        }

        public void RemoveByPattern(string pattern)
        {

        }

        /// <summary>
        /// Completes at once with default(T), so it behaves the same as Get.
        /// </summary>
        public async Task<T> GetAsync<T>(string key)
        {
            return await Task.FromResult(default(T));
        }

        /// <summary>
        /// Reports false ("not stored") for any input. The optional defaults here differ from
        /// RedisCacheManager's (isStoredParentKey is true here), but every parameter is ignored.
        /// </summary>
        public bool Set(string key, object data, int cacheTime, string keyStoredGroup = "", bool isInsertNull = true, bool isStoredParentKey = true)
        {
            return false;
        }

        public async Task<bool> SetAsync(string key, object data, int cacheTime, string keyStoredGroup = "", bool isInsertNull = true, bool isStoredParentKey = true)
        {
            return await Task.FromResult(false);
        }

        public async Task RemoveByPatternAsync(string pattern)
        {
            await Task.CompletedTask;
        }

        /// <summary>
        /// Nothing was ever recorded under a parent key, so there is nothing to delete.
        /// </summary>
        public void RemoveByParentKey(string key)
        {

        }

        public void ZAdd<T>(string key, T obj)
        {

        }

        public List<string> ZRange(string key)
        {
            return null;
        }

        /// <summary>
        /// With nothing shared there is nothing to lock: func runs and its result is returned.
        /// </summary>
        public T GetDistributedLock<T>(string resource, int timeoutSeconds, Func<T> func)
        {
            return func();
        }

        /// <summary>
        /// Hands back func's own task unchanged, so awaiting the result awaits func directly, and
        /// func's exceptions surface there.
        /// </summary>
        public Task<T> GetDistributedLockAsync<T>(string resource, int timeoutSeconds, Func<Task<T>> func)
        {
            return func();
        }

        /// <summary>
        /// The value and expiry are dropped, and false signals that nothing was written. The other
        /// hash setters below do the same.
        /// </summary>
        public bool HSet<T>(string key, string field, T value, int expirationMinute = 1)
        {
            return false;
        }

        public bool HMSet<T>(string key, KeyValuePair<string, T>[] keyValues, int expirationMinute = 1)
        {
            return false;
        }

        public T HGet<T>(string key, string field)
        {
            return default(T);
        }

        /// <summary>
        /// Returns null rather than an empty dictionary, like the other collection reads here.
        /// </summary>
        public Dictionary<string, T> HGetAll<T>(string key)
        {
            return null;
        }

        public async Task<bool> HSetAsync<T>(string key, string field, T value, int expirationMinute = 1)
        {
            return await Task.FromResult(false);
        }

        public async Task<bool> HMSetAsync<T>(string key, KeyValuePair<string, T>[] keyValues, int expirationMinute = 1)
        {
            return await Task.FromResult(false);
        }

        public async Task<T> HGetAsync<T>(string key, string field)
        {
            return await Task.FromResult(default(T));
        }

        public async Task<Dictionary<string, T>> HGetAllAsync<T>(string key)
        {
            return await Task.FromResult<Dictionary<string, T>>(null);
        }
        /// <summary>
        /// Reports a remaining lifetime of zero for any key. PTtl and both async forms do the same.
        /// </summary>
        public long Ttl(string key)
        {
            return 0;
        }

        public long PTtl(string key)
        {
            return 0;
        }

        public Task<long> TtlAsync(string key)
        {
            return Task.FromResult<long>(0);
        }

        public Task<long> PTtlAsync(string key)
        {
            return Task.FromResult<long>(0);
        }

        public Task<long> IncrByAsync(string key, long value = 1)
        {
            return Task.FromResult<long>(0);
        }
        /// <summary>
        /// Never counts: for example, three calls of IncrBy(k, 5) each return 0, not 5, 10 and 15.
        /// </summary>
        public long IncrBy(string key, long value = 1)
        {
            return 0;
        }

        public Task<bool> ExpireAsync(string key, TimeSpan expire)
        {
            return Task.FromResult<bool>(false);
        }

        /// <summary>
        /// Returns false because no key exists that could be given an expiry.
        /// </summary>
        public bool Expire(string key, TimeSpan expire)
        {
            return false;
        }

        /// <summary>
        /// Every list read returns null, which the factory overloads treat as a miss.
        /// </summary>
        public List<T> ZRangeT<T>(string key, bool openRAM = false)
        {
            return null;
        }

        public List<T> ZRangeList<T>(string key, bool openRAM = false)
        {
            return null;
        }

        public void ZSetList<T>(string key, List<T> list, TimeSpan? expiration = null, bool openRAM = false)
        {

        }

        public List<T> ZRangeList<T>(string key, Func<List<T>> factory, TimeSpan expiration, bool openRAM = false)
        {
            // Every read misses, so the factory loads the list; a null factory gives null.
            return factory?.Invoke();
        }

        public Task<List<T>> ZRangeTAsync<T>(string key, bool openRAM = false)
        {
            return Task.FromResult<List<T>>(null);
        }

        public Task<List<T>> ZRangeListAsync<T>(string key, bool openRAM = false)
        {
            return Task.FromResult<List<T>>(null);
        }

        public Task ZSetListAsync<T>(string key, List<T> list, TimeSpan? expiration = null, bool openRAM = false)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// A null factory yields a completed task holding null; otherwise the factory's task is
        /// returned and its list is not kept.
        /// </summary>
        public Task<List<T>> ZRangeListAsync<T>(string key, Func<Task<List<T>>> factory, TimeSpan expiration, bool openRAM = false)
        {
            return factory?.Invoke() ?? Task.FromResult<List<T>>(null);
        }

        public void ZAdd<T>(string key, T obj, double score = 0)
        {

        }

        public void ZRem<T>(string key, T obj)
        {

        }

        public List<T> ZRangeByScore<T>(string key, decimal min, decimal max, long? limit = null, long offset = 0)
        {
            return null;
        }

        /// <summary>
        /// Nothing is pushed anywhere, so the reported count is always 0.
        /// </summary>
        public long Publish<T>(string key, params T[] value)
        {
            return 0;
        }

        /// <summary>
        /// onMessage is never called, because no messages are ever produced.
        /// </summary>
        public void SubscribeList(string listKey, Action<string> onMessage)
        {

        }

        public void SubscribeListBroadcast(string listKey, string clientId, Action<string> onMessage)
        {

        }
    }
}
