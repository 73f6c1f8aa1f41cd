namespace RALVAVEX.Cache
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Defines abstractions for caching.
    /// </summary>
    public interface ICacheManager
    {
        /// <summary>
        /// Gets the default prefix.
        /// </summary>
        string DefaultPrefix { get; }

        #region Methods

        /// <summary>
        /// Gets the value associated with the specified key.
        /// </summary>
        /// <param name="key">The key of the value to get.</param>
        /// <returns>The item associated with the specified key, cast to <typeparamref name="T" />.</returns>
        T Get<T>(string key);

        /// <summary>
        /// Gets the value associated with the specified key.
        /// </summary>
        /// <param name="key">The key of the value to get.</param>
        /// <returns>The item associated with the specified key, cast to <typeparamref name="T" />.</returns>
        Task<T> GetAsync<T>(string key);

        /// <summary>
        /// Adds a <paramref name="data" /> item to the cache.
        /// </summary>
        /// <param name="key">The key used to reference the item.</param>
        /// <param name="data">The item to add to the cache.</param>
        /// <param name="cacheTime">The cache time.</param>
        /// <param name="isInsertNull">Whether to enable null value storage. By default, it is enabled to prevent cache penetration issues. If disabled,
        /// null values will not be cached, which may cause the database to be queried frequently when the data does not exist, resulting in cache penetration</param>
        /// <returns>true if the data was added to the cache; otherwise, false.</returns>
        bool Set(string key, object data, int cacheTime, string keyStoredGroup = "", bool isInsertNull = true, bool isStoredParentKey = false);

        /// <summary>
        /// Asynchronously adds data to the cache.
        /// </summary>
        /// <param name="key">The key used to reference the item.</param>
        /// <param name="data">The data to add to the cache.</param>
        /// <param name="cacheTime">The cache time.</param>
        /// <param name="isInsertNull">Whether to enable null value storage. By default, it is enabled to prevent cache penetration issues. If disabled,
        /// null values will not be cached, which may cause the database to be queried frequently when the data does not exist, resulting in cache penetration</param>
        /// <returns>A task containing true if the data was added to the cache; otherwise, false.</returns>
        Task<bool> SetAsync(string key, object data, int cacheTime, string keyStoredGroup = "", bool isInsertNull = true, bool isStoredParentKey = false);
       
        /// <summary>
        /// Checks if a value is cached for the specified key and returns a boolean indicating the result.
        /// </summary>
        /// <param name="key">The key of the value to get.</param>
        /// <returns>True if the item is in the cache; otherwise, false.</returns>
        bool IsSet(string key);

        /// <summary>
        /// Removes the value associated with the specified key from the cache.
        /// </summary>
        /// <param name="key">The key of the value to remove.</param>
        void Remove(string key);

        /// <summary>
        /// Removes the values associated with the specified keys from the cache.
        /// </summary>
        /// <param name="keys">The keys of the values to remove.</param>
        void Remove(string[] keys);

        /// <summary>
        /// Clears all caches associated with the specified parent key.
        /// </summary>
        /// <param name="key">The parent key.</param>
        void RemoveByParentKey(string key);

        /// <summary>
        /// Adds obj to the sorted set at key with the given score, which defaults to 0. Members
        /// added with the default score all tie, so their relative order comes from the store's
        /// ordering rule for equal scores rather than from insertion order. A caller that needs a
        /// stable order should pass an explicit, distinct score for each member.
        /// </summary>
        void ZAdd<T>(string key, T obj, double score = 0);

        /// <summary>
        /// Removes obj from the sorted set at key. The member has to match the stored entry
        /// exactly, so obj must serialize to the same form it had when it was added through ZAdd. A
        /// value that serializes differently leaves the stored member in place.
        /// </summary>
        void ZRem<T>(string key, T obj);

        /// <summary>
        /// Returns every member of the sorted set at key as its raw stored string, with no
        /// conversion to a typed value. This suits callers that only need the serialized form or
        /// that deserialize the members themselves.
        /// </summary>
        List<string> ZRange(string key);

        /// <summary>
        /// Returns every member of the sorted set at key converted to T. When openRAM is true, the
        /// in-memory cache may answer the call in front of the store. A copy held in memory can lag
        /// behind writes made directly to the store.
        /// </summary>
        List<T> ZRangeT<T>(string key, bool openRAM = false);

        /// <summary>
        /// Returns members of the sorted set whose scores fall between min and max, converted to T.
        /// The bounds are decimals while ZAdd takes a double score, so a score that is not exactly
        /// representable as a double may sit just outside a bound it appears to equal. offset skips
        /// that many matches before any are taken, and a null limit applies no cap on the count.
        /// </summary>
        List<T> ZRangeByScore<T>(string key, decimal min, decimal max, long? limit = default, long offset = 0);

        /// <summary>
        /// Reads a whole list that was stored under key by ZSetList. It pairs with ZSetList rather
        /// than with ZAdd, so the result keeps the order in which ZSetList wrote the items. openRAM
        /// allows an in-memory copy to serve the read.
        /// </summary>
        List<T> ZRangeList<T>(string key, bool openRAM = false);

        /// <summary>
        /// Stores list as a sorted set under key, with an optional expiration that applies to the
        /// whole key. A null expiration sets no time limit. When openRAM is true, the list is also
        /// placed in the in-memory cache, and that copy must be cleared whenever the stored set
        /// changes.
        /// </summary>
        void ZSetList<T>(string key, List<T> list, TimeSpan? expiration = default, bool openRAM = false);

        /// <summary>
        /// Returns the cached list under key. When nothing is cached there, it calls factory,
        /// stores the result for the given expiration, and returns it. Two callers that both miss
        /// at the same time can each run factory; wrap the call in GetDistributedLock when the
        /// factory must run only once.
        /// </summary>
        List<T> ZRangeList<T>(string key, Func<List<T>> factory, TimeSpan expiration, bool openRAM = false);

        /// <summary>
        /// Asynchronous form of ZRangeT, with the same openRAM behaviour.
        /// </summary>
        Task<List<T>> ZRangeTAsync<T>(string key, bool openRAM = false);

        /// <summary>
        /// Asynchronous form of ZRangeList(string, bool), reading a list that was written by
        /// ZSetList or ZSetListAsync.
        /// </summary>
        Task<List<T>> ZRangeListAsync<T>(string key, bool openRAM = false);

        /// <summary>
        /// Asynchronous form of ZSetList. It has the same rule that the expiration covers the whole
        /// key and that any in-memory copy must be cleared when the stored set changes.
        /// </summary>
        Task ZSetListAsync<T>(string key, List<T> list, TimeSpan? expiration = default, bool openRAM = false);

        /// <summary>
        /// Asynchronous form of the get-or-create ZRangeList. The factory is awaited only when no
        /// cached list exists, and concurrent misses can still run it more than once.
        /// </summary>
        Task<List<T>> ZRangeListAsync<T>(string key, Func<Task<List<T>>> factory, TimeSpan expiration, bool openRAM = false);

        /// <summary>
        /// Runs func while holding a distributed lock on resource and returns its result.
        /// timeoutSeconds bounds how long the lock is sought or held. Callers on any process that
        /// use the same resource string are serialized against each other, so build the string from
        /// the identity of the data being guarded.
        /// </summary>
        T GetDistributedLock<T>(string resource, int timeoutSeconds, Func<T> func);

        /// <summary>
        /// Asynchronous form of GetDistributedLock. func is awaited while the lock is held, so keep
        /// the work short enough to finish inside timeoutSeconds.
        /// </summary>
        Task<T> GetDistributedLockAsync<T>(string resource, int timeoutSeconds, Func<Task<T>> func);

        /// <summary>
        /// Retrieves a collection of keys based on a pattern, which may include "*"
        /// </summary>
        /// <param name="pattern">The pattern to match the keys</param>
        /// <returns>An array of keys that match the pattern</returns>
        string[] GetKeysByPattern(string pattern);

        /// <summary>
        /// Asynchronously retrieves a collection of keys based on a pattern, which may include "*"
        /// </summary>
        /// <param name="pattern">The pattern to match the keys</param>
        /// <returns>An array of keys that match the pattern</returns>
        Task<string[]> GetKeysByPatternAsync(string pattern);

        #endregion

        #region Hash

        /// <summary>
        /// Sets the string value of a hash field for a specified key.
        /// </summary>
        /// <param name="key">The key of the hash.</param>
        /// <param name="field">The field within the hash.</param>
        /// <param name="value">The value to be set for the specified field.</param>
        /// <param name="expirationMinute">The expiration time in minutes for the hash field. Default is 1 minute.</param>
        /// <returns>True if the field was set successfully; otherwise false.</returns>
        bool HSet<T>(string key, string field, T value, int expirationMinute = 1);

        /// <summary>
        /// Sets multiple field-value pairs in the hash stored at the specified key.
        /// </summary>
        /// <param name="key">The key of the hash to set.</param>
        /// <param name="keyValues">An array of key-value pairs to set in the hash.</param>
        /// <param name="expirationMinute">The expiration time (in minutes) for the entire hash. Default is 1 minute.</param>
        /// <returns>True if the operation succeeded; otherwise, false.</returns>
        bool HMSet<T>(string key, KeyValuePair<string, T>[] keyValues, int expirationMinute = 1);

        /// <summary>
        /// Returns the value associated with the specified field in the hash stored at the specified key.
        /// </summary>
        /// <typeparam name="T">The type of the value to be returned.</typeparam>
        /// <param name="key">The key of the hash.</param>
        /// <param name="field">The field within the hash.</param>
        /// <returns>The value associated with the specified field in the hash stored at the specified key. If the field does not exist, returns default(T).</returns>
        T HGet<T>(string key, string field);

        /// <summary>
        /// Returns all fields and their values of the hash stored at the specified key.
        /// </summary>
        /// <typeparam name="T">The type of the values stored in the hash.</typeparam>
        /// <param name="key">The key of the hash.</param>
        /// <returns>A Dictionary containing all fields and their values of the hash stored at the specified key.</returns>
        Dictionary<string, T> HGetAll<T>(string key);

        /// <summary>
        /// Sets the string value of a hash field for a specified key.
        /// </summary>
        /// <typeparam name="T">The type of the value to be stored.</typeparam>
        /// <param name="key">The key of the hash.</param>
        /// <param name="field">The field within the hash to set.</param>
        /// <param name="value">The value to be set for the specified field.</param>
        /// <param name="expirationMinute">The expiration time in minutes for the hash field. Default is 1 minute.</param>
        /// <returns>True if the field was set successfully; otherwise false.</returns>
        Task<bool> HSetAsync<T>(string key, string field, T value, int expirationMinute = 1);

        /// <summary>
        /// Sets multiple field-value pairs in the hash stored at the specified key.
        /// </summary>
        /// <typeparam name="T">The type of the values being set.</typeparam>
        /// <param name="key">The key of the hash to set the field-value pairs in.</param>
        /// <param name="keyValues">An array of key-value pairs where the key represents the field name and the value represents the field value.</param>
        /// <param name="expirationMinute">The expiration time in minutes for the hash. The default value is 1 minute.</param>
        /// <returns>True if the operation was successful, otherwise false.</returns>
        Task<bool> HMSetAsync<T>(string key, KeyValuePair<string, T>[] keyValues, int expirationMinute = 1);

        /// <summary>
        /// Returns the value associated with the specified field in the hash stored at the specified key.
        /// </summary>
        /// <typeparam name="T">The type of value to return</typeparam>
        /// <param name="key">The key of the hash</param>
        /// <param name="field">The field within the hash</param>
        /// <returns>The value associated with the specified field in the hash stored at the specified key.</returns>
        Task<T> HGetAsync<T>(string key, string field);

        /// <summary>
        /// Returns all fields and values in the hash stored at the specified key.
        /// </summary>
        /// <typeparam name="T">The type of values in the hash</typeparam>
        /// <param name="key">The name of the hash</param>
        /// <returns>A Dictionary containing the fields and values in the hash</returns>
        Task<Dictionary<string, T>> HGetAllAsync<T>(string key);


        #endregion 

        #region 其他
        /// <summary>
        /// Returns the remaining time to live of a key that has a timeout.
        /// </summary>
        /// <param name="key">The key to check the time to live for.</param>
        /// <returns>The time to live in seconds.</returns>
        long Ttl(string key);

        /// <summary>
        /// Returns the remaining time to live of a key that has a timeout.
        /// </summary>
        /// <param name="key">The key to check the time to live for.</param>
        /// <returns>The time to live in milliseconds.</returns>
        long PTtl(string key);

        /// <summary>
        /// Returns the remaining time to live of a key that has a timeout.
        /// </summary>
        /// <param name="key">The key to check the time to live for.</param>
        /// <returns>The time to live in seconds.</returns>
        Task<long> TtlAsync(string key);

        /// <summary>
        /// Returns the remaining time to live of a key that has a timeout.
        /// </summary>
        /// <param name="key">The key to check the time to live for.</param>
        /// <returns>The time to live in milliseconds.</returns>
        Task<long> PTtlAsync(string key);

        /// <summary>
        /// Increments the number stored at key by value. If the key does not exist, it is set to 0 before performing the operation.
        /// </summary>
        /// <param name="key">The key of the number to increment.</param>
        /// <param name="value">The amount to increment the number by. Default is 1.</param>
        /// <returns>A task representing the asynchronous operation. The task result contains the new value of the incremented number.</returns>
        Task<long> IncrByAsync(string key, long value = 1);

        /// <summary>
        /// Increments the number stored at key by value. If the key does not exist, it is set to 0 before performing the operation.
        /// </summary>
        /// <param name="key">The key of the number to increment.</param>
        /// <param name="value">The amount to increment the number by. Default is 1.</param>
        /// <returns>The new value of the incremented number.</returns>
        long IncrBy(string key, long value = 1);

        /// <summary>
        /// Asynchronously sets the expiration time for a given key.
        /// </summary>
        /// <param name="key">The key for which to set the expiration time.</param>
        /// <param name="expire">The expiration time as a TimeSpan.</param>
        /// <returns>A Task containing a boolean indicating whether the operation was successful.</returns>
        Task<bool> ExpireAsync(string key, TimeSpan expire);

        /// <summary>
        /// Sets the expiration time for a key.
        /// </summary>
        /// <param name="key">The key to set the expiration time for.</param>
        /// <param name="expire">The expiration time.</param>
        /// <returns>Returns true if the expiration time was set successfully, false otherwise.</returns>
        bool Expire(string key, TimeSpan expire);

        #endregion 

        #region Messaging

        /// <summary>
        /// Publishes one or more values under the specified key.
        /// </summary>
        /// <typeparam name="T">The type of the values to publish.</typeparam>
        /// <param name="key">The key to publish to.</param>
        /// <param name="value">The values to publish.</param>
        /// <returns>The result count reported by the store.</returns>
        long Publish<T>(string key, params T[] value);

        /// <summary>
        /// Subscribes to messages pushed to the specified list.
        /// </summary>
        /// <param name="listKey">The key of the list.</param>
        /// <param name="onMessage">The callback invoked for each message.</param>
        void SubscribeList(string listKey, Action<string> onMessage);

        /// <summary>
        /// Subscribes to messages pushed to the specified list, delivered to every client.
        /// </summary>
        /// <param name="listKey">The key of the list.</param>
        /// <param name="clientId">The identifier of the subscribing client.</param>
        /// <param name="onMessage">The callback invoked for each message.</param>
        void SubscribeListBroadcast(string listKey, string clientId, Action<string> onMessage);

        #endregion
    } 
}
