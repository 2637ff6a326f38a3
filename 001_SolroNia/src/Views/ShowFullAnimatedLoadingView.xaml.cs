/*
 * A full-screen loading page that starts application setup once it is shown. The page turns off
 * its transition animation and swallows the back button, so the user cannot leave while setup
 * runs. On Android it also hides backgroundScreen.
 */
using System;
using SolroNia.Utility;
using FormsControls.Base;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace SolroNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShowFullAnimatedLoadingView : ContentPage,IAnimationPage
    {
        /// <summary>
        /// A new animation object is created on each read. AnimationDuration.None makes the push
        /// and pop happen without a visible slide.
        /// </summary>
        public IPageAnimation PageAnimation => new SlidePageAnimation
        {
            Duration = AnimationDuration.None,
            Subtype = AnimationSubtype.Default
        };
        public ShowFullAnimatedLoadingView()
        {
            InitializeComponent();
            if (Device.RuntimePlatform == "Android")
            {
                backgroundScreen.IsVisible = false;
            }
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the page stays open.
            return true;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The work runs on a thread-pool task that is not awaited, so OnAppearing returns
            // immediately. The 200 ms delay lets the page draw before setup starts.
            Task.Run(async () =>
            {
                await Task.Delay(200);
                AppSettings.InitApplication();
            });
        }       

        public void OnAnimationStarted(bool isPopAnimation)
        {
        }

        public void OnAnimationFinished(bool isPopAnimation)
        {
        }
    }
}
