/*
 * Wires options, one in-memory cache, a CSRedisCache and a RedisCacheManager as a caller would,
 * passing the same memory cache to both, then runs each kind of cache job once and prints its
 * result.
 */
using RALVAVEX.Cache;
using RALVAVEX.Cache.Redis;
using RALVAVEX.Utility;
using Serilog;

// 示例：按调用方的方式组装 RedisCacheOptions → RALVAVEXMemoryCache → CSRedisCache → RedisCacheManager，
// 默认连接 127.0.0.1:6379，可用参数 host:port 指向其他服务器。
Log.Logger = new LoggerConfiguration().WriteTo.Console().CreateLogger();

// An argument such as myhost:6380 splits into host "myhost" and port 6380.
var endpoint = (args.Length > 0 ? args[0] : "127.0.0.1:6379").Split(':');
// DefaultCustomKey is the key prefix; the tests read it back as the client's DefaultPrefix.
var options = new RedisCacheOptions { DefaultCustomKey = "RALVAVEXExample:" };
options.Endpoints.Add(new ServerEndPoint(endpoint[0], int.Parse(endpoint[1])));
var memoryCache = new RALVAVEX.Cache.RALVAVEXMemoryCache.RALVAVEXMemoryCache();
var redisCache = new CSRedisCache(options, memoryCache);
ICacheManager cache = new RedisCacheManager(redisCache, memoryCache, options);

// The manager counts expiry in minutes: the tests read a TTL of 590 to 600 seconds after a 10.
cache.Set("Example:Program:Greeting", "hello", 10);
cache.Set("Example:Program:Numbers", new[] { 1, 2, 3 }, 10);
Console.WriteLine($"Get: {cache.Get<string>("Example:Program:Greeting")}, {string.Join(",", cache.Get<int[]>("Example:Program:Numbers"))}");

foreach (var id in new[] { 7, 8 })
{
    Console.WriteLine($"Read-through: {cache.Get($"Example:Program:User:{id}", () => $"user {id} from the database", 5)}");
}

// Redis keeps the list under the key plus ".ZSetList", and ranges come back in ascending order, so
// this prints a,b,c.
cache.ZSetList("Example:Program:List", new List<string> { "b", "a", "c" }, TimeSpan.FromMinutes(1), openRAM: true);
Console.WriteLine($"ZRangeList: {string.Join(",", cache.ZRangeList<string>("Example:Program:List", openRAM: true))}");

cache.HMSet("Example:Program:Hash", new[] { new KeyValuePair<string, int>("x", 1), new KeyValuePair<string, int>("y", 2) }, 10);
Console.WriteLine($"HGetAll: {string.Join(",", cache.HGetAll<int>("Example:Program:Hash").Select(p => $"{p.Key}={p.Value}"))}");

// Starting from a missing key, the two increments print 2 and 5.
cache.Remove("Example:Program:Counter");
Console.WriteLine($"IncrBy: {cache.IncrBy("Example:Program:Counter", 2)}, {cache.IncrBy("Example:Program:Counter", 3)}");
foreach (var job in new[] { "Import", "Export" })
{
    Console.WriteLine($"Lock: {cache.GetDistributedLock($"Example:Program:{job}", 5, () => $"{job} done under the lock")}");
}

try
{
    cache.Set("Example:TwoParts", "refused", 10);
}
catch (RALVAVEXException ex)
{
    Console.WriteLine($"Refused: {ex.Message}");
}
Log.CloseAndFlush();
