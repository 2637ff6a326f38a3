// Stand-in for Rg.Plugins.Popup (package not served here): the page type of the app's popups.
// A ContentPage, so XAML roots with direct content, OnAppearing/OnDisappearing and
// OnBackButtonPressed work as on any page; PopupNavigation keeps the stack of shown popups.
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>
    /// A page shown above the current page through <see cref="PopupNavigation"/>.
    /// </summary>
    public class PopupPage : ContentPage
    {
        /// <summary>
        /// How the popup would be animated in and out (data only).
        /// </summary>
        public ScaleAnimation Animation { get; set; } = new ScaleAnimation();

        /// <summary>
        /// Whether a tap on the area around the popup closes it.
        /// </summary>
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;

        /// <summary>
        /// Decides whether a tap on the background closes the popup; by default that is
        /// <see cref="CloseWhenBackgroundIsClicked"/>. The app overrides it; the console host
        /// has no background to tap, so nothing calls it here.
        /// </summary>
        protected virtual bool OnBackgroundClicked()
        {
            return CloseWhenBackgroundIsClicked;
        }
    }
}
