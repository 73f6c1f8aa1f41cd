namespace RALVAVEX.Cache
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Defines the RALVAVEX's interface for Redis.
    /// </summary>
    public interface IOHLRedis
    {
        /// <summary>
        /// Gets the default prefix.
        /// </summary>
        string DefaultPrefix { get; }

        #region String

        /// <summary>
        /// Sets the value of a key.
        /// </summary>
        /// <param name="key">The key to set.</param>
        /// <param name="obj">The value object.</param>
        /// <param name="expiry">Optional expiration time as a TimeSpan.</param>
        /// <returns>Returns true if the value is set successfully, false otherwise.</returns>
        bool Set(string key, object obj, TimeSpan? expiry = default);

        /// <summary>
        /// Retrieves a value from the cache or generates a new value if the key is not found.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="key">The key used to identify the value in the cache.</param>
        /// <param name="factory">The function used to generate a new value if the key is not found in the cache.</param>
        /// <param name="expiration">(Optional) The expiration time of the cached value.</param>
        /// <returns>The retrieved value or the newly generated value.</returns>
        T Get<T>(string key, Func<T> factory = null, TimeSpan? expiration = default);

        /// <summary>
        /// Asynchronously adds the specified score and object to the sorted set at the specified key.
        /// </summary>
        /// <typeparam name="T">The type of the object to be added.</typeparam>
        /// <param name="key">The key of the sorted set.</param>
        /// <param name="obj">The object to be added to the sorted set.</param>
        /// <param name="score">The score of the object to be added.</param>
        Task<bool> SortedSetAddAsync<T>(string key, T obj, double score);

        /// <summary>
        /// Sets the value of a key.
        /// </summary>
        /// <typeparam name="T">The type of the value object.</typeparam>
        /// <param name="key">The key to set.</param>
        /// <param name="obj">The value object.</param>
        /// <param name="expiry">Optional expiration time as a TimeSpan.</param>
        /// <returns>Returns true if the value is set successfully, false otherwise.</returns>
        Task<bool> SetAsync<T>(string key, T obj, TimeSpan? expiry = default);

        /// <summary>
        /// Retrieves a value from the cache asynchronously.
        /// </summary>
        /// <typeparam name="T">The type of the value to retrieve.</typeparam>
        /// <param name="key">The key used to identify the cached value.</param>
        /// <param name="factory">An optional function that will be used to generate the value if it is not found in the cache.</param>
        /// <param name="expiration">An optional expiration time for the cached value. If not specified, the default expiration time will be used.</param>
        /// <returns>Returns a task that represents the asynchronous operation. The task's result is the retrieved value.</returns>
        Task<T> GetAsync<T>(string key, Func<Task<T>> factory = null, TimeSpan? expiration = default);

        #endregion 

        #region SortedSet

        /// <summary>
        /// Adds the specified score and object to the sorted set at the specified key.
        /// </summary>
        /// <typeparam name="T">The type of the member object to be added.</typeparam>
        /// <param name="key">The key of the sorted set.</param>
        /// <param name="obj">The member object to be added.</param>
        /// <param name="score">The score of the member object.</param>
        /// <returns>True if the operation is successful; otherwise, false.</returns>
        bool SortedSetAdd<T>(string key, T obj, double score);

        /// <summary>
        /// Adds one or more members to a sorted set, or updates their scores if they already exist.
        /// </summary>
        /// <param name="key">The key of the sorted set.</param>
        /// <param name="scoreMembers">An array of score-member pairs to be added/updated.</param>
        /// <returns>True if the operation was successful, false otherwise.</returns>
        bool SortedSetAdd(string key, params (double score, object obj)[] scoreMembers);

        /// <summary>
        /// Returns all elements in a sorted set by their indices.
        /// </summary>
        /// <typeparam name="T">The type of the elements in the sorted set.</typeparam>
        /// <param name="key">The key of the sorted set.</param>
        /// <returns>A list of elements in the sorted set.</returns>
        List<T> SortedSetRangeByRank<T>(string key);

        /// <summary>
        /// Returns the specified range of elements in the sorted set stored at the specified key, ordered by their score.
        /// </summary>
        /// <typeparam name="T">The type of the elements in the sorted set.</typeparam>
        /// <param name="key">The key of the sorted set.</param>
        /// <param name="min">The minimum score (inclusive) of the elements to be returned.</param>
        /// <param name="max">The maximum score (inclusive) of the elements to be returned.</param>
        /// <param name="limit">The maximum number of elements to be returned.</param>
        /// <param name="offset">The number of elements to skip before returning the result.</param>
        /// <returns>A list of elements in the specified range.</returns>
        List<T> SortedSetRangeByScore<T>(string key, decimal min, decimal max, long? limit = default, long offset = 0);

        /// <summary>
        /// Asynchronously returns all elements in a sorted set by their indices.
        /// </summary>
        /// <typeparam name="T">The type of the elements in the sorted set.</typeparam>
        /// <param name="key">The key of the sorted set.</param>
        /// <returns>A task representing the asynchronous operation. The task result contains a list of elements in the sorted set.</returns>
        Task<List<T>> SortedSetRangeByRankAsync<T>(string key);

        /// <summary>
        /// Returns the number of elements in a sorted set.
        /// </summary>
        /// <param name="key">The key of the sorted set.</param>
        /// <returns>The number of elements in the sorted set.</returns>
        long SortedSetZCard(string key);

        /// <summary>
        /// Removes the specified element from the sorted set stored at the specified key.
        /// </summary>
        /// <typeparam name="T">The type of the element to be removed.</typeparam>
        /// <param name="key">The key of the sorted set.</param>
        /// <param name="obj">The element to be removed from the sorted set.</param>
        /// <returns>Returns true if the element was successfully removed; otherwise, false.</returns>
        bool SortedSetRemove<T>(string key, T obj);

        /// <summary>
        /// Trims a sorted set by removing elements with ranks between start and stop (inclusive).
        /// </summary>
        /// <param name="key">The key of the sorted set.</param>
        /// <param name="start">The starting rank (0-based). Defaults to 0.</param>
        /// <param name="stop">The ending rank (0-based). Defaults to -1 (all elements).</param>
        /// <param name="openRAM">Indicates whether to clean the RAM cache at the same time.</param>
        /// <returns>The number of elements removed.</returns>
        long SortedZRemRangeByRank(string key, long start = 0, long stop = -1, bool openRAM = false);

        /// <summary>
        /// Asynchronously removes elements from a sorted set based on their rank.
        /// </summary>
        /// <param name="key">The key of the sorted set.</param>
        /// <param name="start">The starting rank of the range to remove (inclusive). Default is 0.</param>
        /// <param name="stop">The ending rank of the range to remove (inclusive). Default is -1.</param>
        /// <param name="openRAM">Indicates whether to clean the RAM cache at the same time. Default is false.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains the number of elements removed.</returns>
        Task<long> SortedZRemRangeByRankAsync(string key, long start = 0, long stop = -1, bool openRAM = false);
        
        #endregion
        /// <summary>
        /// Deletes the specified key from the cache.
        /// </summary>
        /// <param name="key">The key to be deleted.</param>
        /// <param name="openRAM">A boolean value indicating whether to clear the RAM cache simultaneously. Default is false.</param>
        /// <returns>True if the key is successfully deleted, false otherwise.</returns>
        bool KeyDelete(string key, bool openRAM = false);

        /// <summary>
        /// Deletes multiple keys.
        /// </summary>
        /// <param name="keys">The keys to be deleted.</param>
        /// <returns>True if all keys are successfully deleted; otherwise, false.</returns>
        bool KeyDelete(string[] keys);

        /// <summary>
        /// Determine whether the key exists
        /// </summary>
        /// <param name="key">The key of the item to read.</param>
        /// <returns>true if contains item associated with key; otherwise, false.</returns>
        bool KeyExists(string key);

        #region Hash
        /// <summary>
        /// Sets the string value of a hash field for a specified key.
        /// </summary>
        /// <typeparam name="T">The type of the value to be set.</typeparam>
        /// <param name="key">The key of the hash.</param>
        /// <param name="field">The field within the hash.</param>
        /// <param name="value">The value to be set for the field.</param>
        /// <param name="expirationMinute">The expiration time in minutes for the hash field. Default is 1 minute.</param>
        /// <returns>True if the field was set successfully; otherwise false.</returns>
        bool HSet<T>(string key, string field, T value, int expirationMinute = 1);

        /// <summary>
        /// Sets multiple field-value pairs in the hash stored at the specified key.
        /// </summary>
        /// <typeparam name="T">The type of the values being set in the hash.</typeparam>
        /// <param name="key">The key of the hash to set the field-value pairs in.</param>
        /// <param name="keyValues">An array of key-value pairs representing the field-value pairs to set in the hash.</param>
        /// <param name="expirationMinute">The expiration time in minutes for the hash. The default value is 1 minute.</param>
        /// <returns>True if the operation was successful, otherwise false.</returns>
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
        /// Returns all fields and values in the hash stored at a specified key.
        /// </summary>
        /// <typeparam name="T">The type of the values in the hash.</typeparam>
        /// <param name="key">The key of the hash.</param>
        /// <returns>A Dictionary containing all fields and values in the hash.</returns>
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
        /// <typeparam name="T">The type of the value to be returned.</typeparam>
        /// <param name="key">The key of the hash.</param>
        /// <param name="field">The field within the hash.</param>
        /// <returns>The value associated with the specified field in the hash stored at the specified key.</returns>
        Task<T> HGetAsync<T>(string key, string field);

        /// <summary>
        /// Returns all fields and values in the hash stored at the specified key.
        /// </summary>
        /// <typeparam name="T">The type of the values in the hash.</typeparam>
        /// <param name="key">The key of the hash.</param>
        /// <returns>A Dictionary containing the fields and values in the hash.</returns>
        Task<Dictionary<string, T>> HGetAllAsync<T>(string key);
        #endregion 

        /// <summary>
        /// Performs a distributed lock operation on a given function.
        /// </summary>
        /// <typeparam name="T">The type of the value returned by the function.</typeparam>
        /// <param name="resource">The resource to lock.</param>
        /// <param name="timeoutSeconds">The timeout in seconds for acquiring the lock.</param>
        /// <param name="func">The function to be executed while holding the lock.</param>
        /// <returns>The value returned by the function.</returns>
        T GetDistributedLock<T>(string resource, int timeoutSeconds, Func<T> func);

        /// <summary>
        /// Performs a distributed lock operation asynchronously on a specified resource.
        /// </summary>
        /// <typeparam name="T">The type of the value returned by the function.</typeparam>
        /// <param name="resource">The resource to be locked.</param>
        /// <param name="timeoutSeconds">The timeout in seconds for acquiring the lock.</param>
        /// <param name="func">The function to be executed while holding the lock.</param>
        /// <returns>A task representing the asynchronous operation. The task result contains the value returned by the function.</returns>
        Task<T> GetDistributedLockAsync<T>(string resource, int timeoutSeconds, Func<Task<T>> func);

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
        /// <param name="key">The key to increment.</param>
        /// <param name="value">The value to increment by. Default value is 1.</param>
        /// <returns>A Task object representing the asynchronous operation. Task result contains the new value of the key after incrementing.</returns>
        Task<long> IncrByAsync(string key, long value = 1);

        /// <summary>
        /// Increments the number stored at key by value. If the key does not exist, it is set to 0 before performing the operation.
        /// </summary>
        /// <param name="key">The key of the number to increment.</param>
        /// <param name="value">The value by which to increment the number. Default is 1.</param>
        /// <returns>The value of the number after the increment operation.</returns>
        long IncrBy(string key, long value = 1);

        /// <summary>
        /// Asynchronously sets the expiration time for a given key.
        /// </summary>
        /// <param name="key">The key for which to set the expiration time.</param>
        /// <param name="expire">The expiration time as a TimeSpan.</param>
        /// <returns>A Task&lt;bool&gt; indicating whether the operation was successful.</returns>
        Task<bool> ExpireAsync(string key, TimeSpan expire);

        /// <summary>
        /// Sets the expiration time for a key.
        /// </summary>
        /// <param name="key">The key to set the expiration time for.</param>
        /// <param name="expire">The expiration time.</param>
        /// <returns>Returns true if the expiration time was set successfully, false otherwise.</returns>
        bool Expire(string key, TimeSpan expire);

        /// <summary>
        /// Returns every key that matches pattern, where "*" stands for any run of characters. A
        /// broad pattern has to walk a large part of the keyspace, so it should not be used on hot
        /// paths.
        /// </summary>
        string[] GetKeysByPattern(string pattern);
        /// <summary>
        /// Asynchronous form of GetKeysByPattern, which uses the same pattern rules and has the
        /// same cost on broad patterns.
        /// </summary>
        Task<string[]> GetKeysByPatternAsync(string pattern);
        #endregion 
    }
}
