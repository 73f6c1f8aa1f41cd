/*
 * Adds read-through helpers to ICacheManager: each checks whether the key is cached, otherwise
 * calls acquire, stores the result with a lifetime in whole minutes, and returns it. A cacheTime
 * of int.MaxValue is cut to int.MaxValue / 60 = 35791394 minutes before storing, and zero or less
 * returns the loaded value without caching it. The TimeSpan overloads round up to whole minutes
 * before delegating to the minute-based Set and SetAsync. The hash helpers do the same for whole
 * hashes (values only) and for single fields.
 */
using RALVAVEX.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RALVAVEX.Cache
{
    /// <summary>
    /// Every helper is an extension method, so the actual storage and expiry behaviour comes from
    /// the ICacheManager implementation it is called on.
    /// </summary>
    public static class CacheExtensions
    {
        #region Get
        /// <summary>
        /// 从缓存中获取元素，如果没有获取，由Acquire获取
        /// </summary>
        /// <typeparam name="T">The type.</typeparam>
        /// <param name="cacheManager">The cache manager.</param>
        /// <param name="key">Cache key</param>
        /// <param name="acquire">Function to load item if it's not in the cache yet</param>
        /// <param name="cacheTime">Cache cacheTime in minutes; pass 0 to do not cache; pass int.MaxValue to cache forever</param>
        /// <param name="keyStoredGroup">如果没死用key为组，相同KeyStoredGroup值的地方可以调用InvalidateCacheByGroup（ReCache）方法重写缓存</param>
        /// <param name="isStoredParentKey">是否包含父Key，如果包含时，调用ReCache时，若ReCache的Key为此Key的父Key时，则此Key也会被清除，值为true时此Key必须包含一个"_"</param>
        /// <returns>The</returns>
        public static T Get<T>(this ICacheManager cacheManager, string key, Func<T> acquire, int cacheTime = 60, string keyStoredGroup = "", bool isStoredParentKey = false) where T : class
        {
            // The existence check and the read are two separate calls, so a key that expires
            // between them can yield a null result.
            if (cacheManager.IsSet(key))
            {
                return cacheManager.Get<T>(key);
            }
            var result = acquire();
            if (cacheTime == int.MaxValue)
            {
                // Cuts int.MaxValue down to 35791394 minutes before storing.
                cacheTime = cacheTime / 60;
            }
            // With a cacheTime of zero or less, the loaded value is returned but never cached, so
            // acquire runs again on every call.
            if (cacheTime > 0)
            {
                cacheManager.Set(key, result, cacheTime, keyStoredGroup, isStoredParentKey: isStoredParentKey);
            }
            return result;
        }

        public static async Task<T> GetAsync<T>(this ICacheManager cacheManager, string key, Func<Task<T>> acquire, int cacheTime = 60, string keyStoredGroup = "", bool isStoredParentKey = false) where T : class
        {
            if (cacheManager.IsSet(key))
            {
                return await cacheManager.GetAsync<T>(key);
            }
            var result = await acquire();
            if (cacheTime == int.MaxValue)
            {
                cacheTime = cacheTime / 60;
            }
            if (cacheTime > 0)
            {
                await cacheManager.SetAsync(key, result, cacheTime, keyStoredGroup, isStoredParentKey: isStoredParentKey);
            }
            return result;
        }

        /// <summary>
        /// This overload has no zero check: the result is stored with whatever TimeSpan is given.
        /// </summary>
        public static async Task<T> GetAsync<T>(this ICacheManager cacheManager, string key, Func<Task<T>> acquire, TimeSpan cacheTime) where T : class
        {
            if (cacheManager.IsSet(key))
            {
                return await cacheManager.GetAsync<T>(key);
            }
            var result = await acquire();
            await cacheManager.SetAsync(key, result, cacheTime);
            return result;
        }

        #endregion

        #region set
        /// <summary>
        /// 以缓存时间为单位
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="cacheManager"></param>
        /// <param name="key"></param>
        /// <param name="obj"></param>
        /// <param name="expiry"></param>
        public static bool Set(this ICacheManager cacheManager, string key, object obj, TimeSpan expiry)
        {
            // Rounded up to whole minutes; for example, 90 seconds gives 2, and 20 seconds gives 1.
            // Spans beyond int range throw OverflowException.
            var minute = Convert.ToInt32(Math.Ceiling(expiry.TotalMinutes));
            // The rounded minutes go to the minute-based Set overload with its default group
            // settings.
            return cacheManager.Set(key, obj, minute);
        }

        /// <summary>
        /// Runs synchronously and returns a plain bool by calling Set, even though it is named
        /// SetAsync.
        /// </summary>
        public static bool SetAsync(this ICacheManager cacheManager, string key, object obj, TimeSpan expiry)
        {
            var minute = Convert.ToInt32(Math.Ceiling(expiry.TotalMinutes));
            return cacheManager.Set(key, obj, minute);
        }

        public static async Task<bool> SetAsync<T>(this ICacheManager cacheManager, string key, T obj, TimeSpan expiry)
        {
            // Same minute rounding as Set, then awaits the minute-based SetAsync.
            var minute = Convert.ToInt32(Math.Ceiling(expiry.TotalMinutes));
            return await cacheManager.SetAsync(key, obj, minute);
        }
        #endregion
        /// <summary>
        /// Matches only the keys passed in, not keys read from the store, case-insensitively, and
        /// removes each match one at a time.
        /// </summary>
        public static void RemoveByPattern(this ICacheManager cacheManager, string pattern, IEnumerable<string> keys)
        {
            var regex = new System.Text.RegularExpressions.Regex(pattern,
                System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            var keysToRemove = keys.Where(key => regex.IsMatch(key)).ToList();
            keysToRemove.ForEach(cacheManager.Remove);
        }

        #region HGet

        public static List<T> HGetAll<T>(this ICacheManager cacheManager, string key,
            Func<KeyValuePair<string, T>[]> acquire, int cacheTime = 60)
        {
            // Any existing key counts as a hit; only the values are returned, and the hash field
            // names are dropped.
            if (cacheManager.IsSet(key))
            {
                return cacheManager.HGetAll<T>(key).Select(a => a.Value).ToList();
            }

            var result = acquire();
            if (cacheTime == int.MaxValue)
            {
                cacheTime = cacheTime / 60;
            }
            if (cacheTime > 0)
            {
                // Stores all pairs with HMSet, where the expiry covers the whole hash key.
                cacheManager.HMSet(key, result.ToArray(), cacheTime);
            }

            // On a load, the values are returned in the order acquire produced them.
            return result.Select(a => a.Value).ToList();
        }

        /// <summary>
        /// Async form of HGetAll with the same hit rule, minute cap and values-only result.
        /// </summary>
        public static async Task<List<T>> HGetAllAsync<T>(this ICacheManager cacheManager, string key,
            Func<Task<KeyValuePair<string, T>[]>> acquire, int cacheTime = 60)
        {
            if (cacheManager.IsSet(key))
            {
                return (await cacheManager.HGetAllAsync<T>(key)).Select(a => a.Value).ToList();
            }

            var result = await acquire();
            if (cacheTime == int.MaxValue)
            {
                cacheTime = cacheTime / 60;
            }
            if (cacheTime > 0)
            {
                await cacheManager.HMSetAsync(key, result.ToArray(), cacheTime);
            }

            return result.Select(a => a.Value).ToList();
        }

        #endregion

        #region HGet

        public static T HGet<T>(this ICacheManager cacheManager, string key, string field, Func<T> acquire, int cacheTime = 60)
        {
            // A hit needs the field itself in the hash; a missing field is loaded by acquire.
            if (cacheManager.HGetAll<string>(key)?.ContainsKey(field) == true)
            {
                return cacheManager.HGet<T>(key, field);
            }

            // On a miss, only the requested field is loaded and written back; the other fields of
            // the hash are left as they are.
            var result = acquire();
            if (cacheTime == int.MaxValue)
            {
                cacheTime = cacheTime / 60;
            }
            if (cacheTime > 0)
            {
                // HSet sets the expiry only when the field is new, so writing back an existing
                // field keeps its old TTL.
                cacheManager.HSet(key, field, result, cacheTime);
            }
            return result;
        }

        /// <summary>
        /// Same field-level check as HGet; any exception is logged with its message and rethrown.
        /// </summary>
        public static async Task<T> HGetAsync<T>(this ICacheManager cacheManager, string key, string field, Func<Task<T>> acquire, int cacheTime = 60)
        {
            try
            {
                if ((await cacheManager.HGetAllAsync<string>(key))?.ContainsKey(field) == true)
                {
                    return await cacheManager.HGetAsync<T>(key, field);
                }

                var result = await acquire();
                if (cacheTime == int.MaxValue)
                {
                    cacheTime = cacheTime / 60;
                }
                if (cacheTime > 0)
                {
                    await cacheManager.HSetAsync(key, field, result, cacheTime);
                }

                return result;
            }
            catch (Exception ex)
            {
                RALVAVEXRedisExceptionLog.LogError(ex, ex.Message);
                throw;
            }
        }

        #endregion
    }
}
