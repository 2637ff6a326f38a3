/*
 * Shows a display-name entry, focuses it whenever the page appears, clears it on leaving, and
 * supplies a slide transition through IAnimationPage.
 */
using FormsControls.Base;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TicketNameView : ContentPage, IAnimationPage
    {
        /// <summary>
        /// A new animation is built on each read, with default duration and subtype enum values.
        /// </summary>
        public FormsControls.Base.IPageAnimation PageAnimation
        {
            get
            {
                FormsControls.Base.SlidePageAnimation animation = new FormsControls.Base.SlidePageAnimation();
                animation.Duration = default(FormsControls.Base.AnimationDuration);
                animation.Subtype = default(FormsControls.Base.AnimationSubtype);
                return animation;
            }
        }

        public void OnAnimationFinished(bool isPopAnimation)
        {

        }

        public void OnAnimationStarted(bool isPopAnimation)
        {

        }

		public TicketNameView ()
		{
            InitializeComponent();
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (Device.RuntimePlatform != Device.iOS)
            {
                // Off iOS, a background task waits 400 ms and then returns to the main thread,
                // where UI controls must be touched, to clear the text and focus the entry.
                Task.Run(async () =>
                {
                    await Task.Delay(400);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DisplayNameEntry.Text = string.Empty;
                        DisplayNameEntry.Focus();
                    });
                });
            }
            else
            {
                // On iOS focus is set at once, without the delay or clearing.
                DisplayNameEntry.Focus();
            }
        }
        protected override void OnDisappearing()
        {
            DisplayNameEntry.Text = string.Empty;
            base.OnDisappearing();
        }

        /// <summary>
        /// Returning true consumes the hardware back press, so it does not pop this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
