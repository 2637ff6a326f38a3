/*
 * Shows one bundled image on a Xamarin.Forms page that opens without a visible transition and
 * ignores the hardware back button. The constructor loads the XAML, sets the image, then starts
 * clearing every FFImageLoading cache without awaiting it.
 */
using FormsControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GetMenuView : ContentPage, IAnimationPage
    {
        /// <summary>
        /// Builds a new animation object on each read; zero duration makes the page appear
        /// instantly.
        /// </summary>
        public IPageAnimation PageAnimation => new SlidePageAnimation()
        {
            Duration = AnimationDuration.Zero,
            Subtype = AnimationSubtype.Default,
        };

        public void OnAnimationFinished(bool isPopAnimation)
        {
        }

        public void OnAnimationStarted(bool isPopAnimation)
        {
        }

        public GetMenuView()
        {
            InitializeComponent();
            Init_Image();
            FFImageLoading.ImageService.Instance.InvalidateCacheAsync(FFImageLoading.Cache.CacheType.All);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
        #region private
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, so the back button cannot leave this
            // page.
            return true;
        }
        #endregion
        #region private fuctions
        private void Init_Image()
        {
            img_GetMenu_Download.Source = ImageSource.FromFile("icons_get_menu.png");
        }
        #endregion
    }
}
