/*
 * Holds one MemoryCache built with default options in the constructor, so that a single in-process
 * cache instance can be handed to its consumers.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;

namespace RALVAVEX.Cache.RALVAVEXMemoryCache
{
    public class RALVAVEXMemoryCache
    {
        public MemoryCache Instance { get; set; }
        public RALVAVEXMemoryCache()
        {
            Instance = new MemoryCache(Options.Create(new MemoryCacheOptions()));
        }
    }
}
