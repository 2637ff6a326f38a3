// Stand-in for FFImageLoading (package not served here): which image cache to drop; the app
// only ever drops all of them.
namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        All
    }
}
