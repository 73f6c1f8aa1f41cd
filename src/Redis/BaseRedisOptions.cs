/*
 * Connection settings common to the Redis option classes: server endpoints, password, SSL flag and
 * host, and a connection timeout that defaults to 5000.
 */
namespace RALVAVEX.Cache.Redis
{
    public class BaseRedisOptions
    {
        /// <summary>
        /// Get-only, so endpoints are added to this list rather than assigned as a new one.
        /// </summary>
        public IList<ServerEndPoint> Endpoints { get; } = new List<ServerEndPoint>();
        public string Password { get; set; }
        public bool IsSsl { get; set; } = false;
        public string SslHost { get; set; }
        public int ConnectionTimeout { get; set; } = 5000;
    }
}
