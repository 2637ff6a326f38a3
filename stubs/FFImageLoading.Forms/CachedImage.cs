// Stand-in for FFImageLoading.Forms (package not served here): the app's image view. It derives
// from Xamarin.Forms.Image, so Source, SourceProperty, Aspect and every View member behave as
// on a Forms image and the host shows the Source. ErrorPlaceholder is kept for bindings and
// shown by nobody: nothing is downloaded or decoded in the console host.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    /// <summary>
    /// An image view with an error placeholder.
    /// </summary>
    public class CachedImage : Image
    {
        public static readonly BindableProperty ErrorPlaceholderProperty = BindableProperty.Create(
            nameof(ErrorPlaceholder), typeof(ImageSource), typeof(CachedImage), null);

        /// <summary>
        /// The image to show when Source cannot be loaded.
        /// </summary>
        public ImageSource ErrorPlaceholder
        {
            get { return (ImageSource)GetValue(ErrorPlaceholderProperty); }
            set { SetValue(ErrorPlaceholderProperty, value); }
        }
    }
}
