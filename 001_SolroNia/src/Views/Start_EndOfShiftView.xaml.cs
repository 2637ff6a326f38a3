/*
 * A Xamarin.Forms page that takes its view model from the binding context set up during XAML
 * loading, shows with a zero-duration slide, and ignores the hardware back button.
 */
using SolroNia.ViewModels;
using FormsControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Start_EndOfShiftView : ContentPage, IAnimationPage
	{
        Start_EndOfShiftViewModel model;

        public IPageAnimation PageAnimation => new SlidePageAnimation
        {
            Duration = AnimationDuration.None,
            Subtype = AnimationSubtype.Default
        };

        public void OnAnimationFinished(bool isPopAnimation)
        {
        }

        public void OnAnimationStarted(bool isPopAnimation)
        {
        }

        public Start_EndOfShiftView ()
		{
			InitializeComponent ();
            // The "as" cast leaves model null if the binding context is missing or of another
            // type.
            model = this.BindingContext as Start_EndOfShiftViewModel;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, so the back button never pops this page.
            return true;
        }
    }
}
