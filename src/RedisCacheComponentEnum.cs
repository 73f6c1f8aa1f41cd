namespace RALVAVEX.Cache
{
    /// <summary>
    /// Represents the components used for Redis caching.
    /// </summary>
    public enum RedisCacheComponentEnum
    {
        /// <summary>
        /// Caching using StackExchange Redis.
        /// </summary>
        StackExchangeRedis = 1,

        /// <summary>
        /// Caching using CSRedisCore.
        /// </summary>
        CSRedisCore,
    }
}
