// Stand-in for FFImageLoading (package not served here): the image service the app asks to drop
// its caches (GetMenuView). The stand-in CachedImage shows its Source through Xamarin.Forms'
// own Image and keeps no cache of its own, so there is nothing to drop and the call completes
// at once.
using System.Threading.Tasks;
using FFImageLoading.Cache;

namespace FFImageLoading
{
    /// <summary>
    /// The shared image service.
    /// </summary>
    public sealed class ImageService
    {
        private ImageService()
        {
        }

        public static ImageService Instance { get; } = new ImageService();

        /// <summary>
        /// Drops the cached images of the given kind. Nothing is cached by the stand-in.
        /// </summary>
        public Task InvalidateCacheAsync(CacheType cacheType)
        {
            return Task.CompletedTask;
        }
    }
}
