/*
 * Xamarin.Forms page compiled from XAML that gives the page-animation framework a short default
 * slide transition and keeps the hardware back button from leaving the page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolroNia.Utility;
using FormsControls.Base;

namespace SolroNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsTerminalView : ContentPage, IAnimationPage
    {
        #region Fields
        public IPageAnimation PageAnimation
        {
            get
            {
                // Each read of the property builds a new animation object rather than returning a
                // shared one.
                var slideAnimation = new SlidePageAnimation();
                slideAnimation.Duration = AnimationDuration.Short;
                slideAnimation.Subtype = AnimationSubtype.Default;
                return slideAnimation;
            }
        }
        #endregion

        public SettingsTerminalView()
        {
            InitializeComponent();
        }

        public void OnAnimationFinished(bool isPopAnimation)
        {
        }

        public void OnAnimationStarted(bool isPopAnimation)
        {
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the page is not popped.
            return true;
        }
    }
}
