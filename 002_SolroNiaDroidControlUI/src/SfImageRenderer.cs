/*
 * Shows SfImage as a native Android ImageView. When an element attaches, the renderer creates the
 * ImageView, makes it the native control, starts loading the source and applies the aspect.
 * Changes to Source or Aspect re-run those two steps, and every other property change goes to the
 * base renderer. Loading picks a Forms image handler by source type and awaits the bitmap. It then
 * posts a runnable to a main-looper handler, which sets the bitmap and reports the size change.
 * Dispose drops the view and the handler, so a late load is not applied.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using Android.Runtime;
using SolroNia.ControlUI;
using SolroNia.Utility.Logs;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using static Android.Widget.ImageView;
using Color = Android.Graphics.Color;
using View = Android.Views.View;


[assembly: ExportRenderer(typeof(SolroNia.ControlUI.SfImage), typeof(SolroNia.Droid.ControlUI.SfImageRenderer))]
namespace SolroNia.Droid.ControlUI
{
    [Preserve(AllMembers = true)]
    class SfImageRenderer : ViewRenderer<SfImage, ImageView>
    {
        private Android.OS.Handler mainHandler;

        private ImageView NativeImage { get; set; }

        /// <summary>
        /// Creates the image.
        /// </summary>
        public SfImageRenderer()
        {
            // AutoPackage is off, so the base renderer does not package child renderers, and this
            // renderer hosts only the single ImageView.
            AutoPackage = false;
            // The handler is bound to the main looper, so posted bitmap updates run on the UI
            // thread whichever thread the load finishes on.
            mainHandler = new Android.OS.Handler(Looper.MainLooper);
        }

        /// <summary>
        /// Method invoked on changing image renderer.
        /// </summary>
        /// <param name="e">Image xamarin native renderer.</param>
        protected override void OnElementChanged(ElementChangedEventArgs<SfImage> e)
        {
            if (e.NewElement != null)
            {
                NativeImage = new ImageView(Context);
                NativeImage.DrawingCacheEnabled = true;
                SetNativeControl(NativeImage);
                // The loader is async void and returns at its first await, so the aspect is
                // applied at once and the bitmap arrives later.
                SetImageSourceToNativeView();
                UpdateAspect();
            }
        }

        /// <summary>
        /// Property changed method.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Fired event</param>
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Source and Aspect are handled only here and are not passed on to the base renderer.
            if (e.PropertyName == Image.SourceProperty.PropertyName)
            {
                SetImageSourceToNativeView();
            }
            else if (e.PropertyName == Image.AspectProperty.PropertyName)
            {
                UpdateAspect();
            }
            else
            {
                base.OnElementPropertyChanged(sender, e);
            }
        }

        /// <summary>
        /// Gets or sets the default timeout.
        /// </summary>
        public TimeSpan DefaultTimeout { get; set; } = TimeSpan.FromSeconds(100);

        /// <summary>
        /// Gets the cancellation token source.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        private CancellationTokenSource GetCancellationTokenSource(CancellationToken cancellationToken)
        {
            TimeSpan timeout = DefaultTimeout;

            // An infinite timeout returns null, so a caller gets no token source at all.
            if (timeout == Timeout.InfiniteTimeSpan)
            {
                return null;
            }

            // The linked source cancels when the caller's token cancels or when the timeout
            // passes, which is 100 seconds by default.
            CancellationTokenSource cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            cts.CancelAfter(timeout);

            return cts;
        }

        /// <summary>
        /// Method to update aspect of an image.
        /// </summary>
        private void UpdateAspect()
        {
            // Guards calls made before the native control exists or after Dispose has cleared
            // NativeImage.
            if (Element == null || NativeImage == null)
            {
                return;
            }

            ScaleType aspect = GetScaleType(Element.Aspect);
            NativeImage.SetScaleType(aspect);
        }

        /// <summary>
        /// Gets the bit map image from source.
        /// </summary>
        private async Task<Bitmap> GetBitMapImageFromSource()
        {
            var source = Element.Source;
            // A null source yields a null bitmap, and the posted runnable then sets null, which
            // clears any previous image.
            if (source == null)
            {
                return null;
            }

            IImageSourceHandler handler;

            if ((handler = GetHandler(source)) != null)
            {
                try
                {
                    // The handler decodes the source with the ImageView's context; a canceled load
                    // is logged and falls through to return null.
                    Bitmap bitmap = await handler.LoadImageAsync(source, NativeImage.Context);
                    handler = null;
                    return bitmap;
                }
                catch (TaskCanceledException ex)
                {
                    MireTraOderLogger.Error("GetBitMapImageFromSource : SfImageRenderer_Android", ex);
                }
            }

            handler = null;
            return null;
        }

        /// <summary>
        /// Sets the image source to native view.
        /// </summary>
        async private void SetImageSourceToNativeView()
        {
            var bitmapimage = await GetBitMapImageFromSource();
            var run = new Java.Lang.Runnable(() =>
            {
                // The renderer may have been disposed during the await, so the bitmap is set only
                // while Control and its Java handle still exist.
                if ((Control != null) && (Control.Handle != IntPtr.Zero))
                {
                    Control.SetImageBitmap(bitmapimage);
                    ((IVisualElementController)Element).NativeSizeChanged();
                    bitmapimage = null;
                }
            });
            // After Dispose, mainHandler is null, so a load that finishes late is dropped.
            if (mainHandler != null)
            {
                mainHandler.Post(run);
            }
        }

        /// <summary>
        /// Gets the handled based on the image source type.
        /// </summary>
        /// <param name="source">Image source.</param>
        /// <returns>Image source handler</returns>
        private IImageSourceHandler GetHandler(ImageSource source)
        {
            IImageSourceHandler returnValue = null;

            // UriImageSource, FileImageSource and StreamImageSource each get their matching
            // handler; any other source type gets null, and no bitmap is loaded.
            if (source is UriImageSource)
            {
                returnValue = new ImageLoaderSourceHandler();
            }
            else if (source is FileImageSource)
            {
                returnValue = new FileImageSourceHandler();
            }
            else if (source is StreamImageSource)
            {
                returnValue = new StreamImagesourceHandler();
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the scale type of the image.
        /// </summary>
        /// <param name="aspect">Image aspect</param>
        /// <returns>Image scale type.</returns>
        public ScaleType GetScaleType(Aspect aspect)
        {
            // Fill stretches to FitXy, AspectFill crops centered, and AspectFit or any other value
            // fits inside while centered.
            switch (aspect)
            {
                case Aspect.Fill:
                    return ScaleType.FitXy;
                case Aspect.AspectFill:
                    return ScaleType.CenterCrop;
                default:
                    return ScaleType.FitCenter;
            }
        }

        /// <summary>
        /// Method to dispose resources.
        /// </summary>
        /// <param name="disposing">Boolean value to dispose</param>
        protected override void Dispose(bool disposing)
        {
            // References are cleared only on explicit disposal; base.Dispose runs in both cases.
            if (disposing == true)
            {
                NativeImage = null;
                mainHandler = null;
                GC.SuppressFinalize(this);
            }

            base.Dispose(disposing);
        }
    }
}
